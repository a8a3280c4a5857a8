/*
 * Combines several commands into one ICommand that runs them in list order and is executable only
 * when every child is. Any child's CanExecuteChanged is re-raised as the composite's own event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Plugin.SEM.Infrastructure
{
    public class CompositeCommand : ICommand
    {
        private readonly IList<ICommand> commands;

        public event EventHandler CanExecuteChanged;

        public CompositeCommand(params ICommand[] commands) : this(commands.ToList()) { }

        public CompositeCommand(IList<ICommand> commands)
        {
            if (commands == null) throw new ArgumentNullException(nameof(commands));
            // The caller's list is copied, so later changes to it do not add or remove commands
            // here.
            this.commands = new List<ICommand>(commands);
            foreach (var command in this.commands)
            {
                // Each child notifies through the handler below, which re-raises with the
                // composite as sender.
                command.CanExecuteChanged += CommandsOnCanExecuteChanged;
            }
        }

        private void CommandsOnCanExecuteChanged(object sender, EventArgs eventArgs)
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool CanExecute(object parameter)
        {
            // The & operator does not short-circuit, so every child's CanExecute is called even
            // after one returns false; an empty list yields true.
            return commands.Aggregate(true, (current, command) => current & command.CanExecute(parameter));
        }

        public void Execute(object parameter)
        {
            // If one command throws, the commands after it are not executed.
            foreach (var command in commands)
            {
                command.Execute(parameter);
            }
        }
    }
}
