/*
 * Tests for CompositeCommand, the TypeConvertor point and rectangle conversions, the quantity
 * round trips, the stage position conversions and the list of plug-in state names. The Command
 * double appends its name plus the parameter to a shared log, which records both which commands
 * ran and their order.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Plugin.SEM.Interfaces;
using Plugin.SEM.Interfaces.DataStructures;
using Rendario.Applications.Perseus.Base.Types;
using Rendario.Common.Quantities;
using Rendario.Types;
using Xunit;

namespace Plugin.SEM.Infrastructure.Tests
{
    public class CompositeCommandTests
    {
        private class Command : ICommand
        {
            public bool Can = true;
            /// <summary>
            /// Must be set before Execute, which appends to it.
            /// </summary>
            public List<string> Log;
            public string Name;

            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter) => Can;

            public void Execute(object parameter) => Log.Add(Name + parameter);

            public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        [Fact]
        public void RunsEveryCommandInOrderAndCanExecuteOnlyWhenAllCan()
        {
            var log = new List<string>();
            var first = new Command { Name = "a", Log = log };
            var second = new Command { Name = "b", Log = log };
            var commands = new List<ICommand> { first, second };
            var composite = new CompositeCommand(commands);
            // Added after the composite is built. The log later holds only a1 and b1, so the test
            // expects the composite to keep the commands it was given at construction.
            commands.Add(new Command { Name = "c", Log = log });
            object sender = null;
            composite.CanExecuteChanged += (s, e) => sender = s;

            composite.Execute(1);
            Assert.Equal(new[] { "a1", "b1" }, log);
            Assert.True(composite.CanExecute(null));
            second.Can = false;
            Assert.False(composite.CanExecute(null));
            // Raising the event on an inner command must reach the composite's handler with the
            // composite, not the inner command, as sender.
            second.RaiseCanExecuteChanged();
            Assert.Same(composite, sender);
        }
    }

    public class ConversionAndStateTests
    {
        [Fact]
        public void PointsRectanglesQuantitiesAndPositionsKeepTheirValues()
        {
            var pair = new Pair<double>(1.5, -2);
            Assert.Equal(new[] { 1.5, -2 }, new[] { TypeConvertor.ToDoublePair(pair).X, TypeConvertor.ToDoublePair(pair).Y });
            Assert.Equal(new[] { 3.0, 4 }, new[] { TypeConvertor.ToDoublePair(new Point(3, 4)).X, TypeConvertor.ToDoublePair(new Point(3, 4)).Y });
            Assert.Equal(new Point(1.5, -2), TypeConvertor.ToWindowsPoint(pair));
            var common = TypeConvertor.ToCommonPoint<Current>(pair);
            Assert.Equal(new[] { 1.5, -2 }, new[] { (double)common.X, (double)common.Y });
            // Right and Bottom are edges, so the expected width is 4 - 1 = 3 and height 6 - 2 = 4.
            Assert.Equal(new Rect(1, 2, 3, 4), TypeConvertor.ToWindowsRect(new FakeReducedArea { Left = 1, Top = 2, Right = 4, Bottom = 6 }));

            // Each pair converts one value each way, expecting it unchanged in amperes, volts and
            // seconds.
            Assert.Equal(2E-10, new Current(2E-10).ToRendarioType().GetValue(AmpereUnit.Ampere));
            Assert.Equal(2E-10, new Ampere(2E-10, AmpereUnit.Ampere).ToQuantity().RawValue);
            Assert.Equal(5000, new Voltage(5000).ToRendarioType().GetValue(VoltUnit.Volts));
            Assert.Equal(5000, new Volt(5000, VoltUnit.Volts).ToQuantity().RawValue);
            Assert.Equal(1E-6, new Time(1E-6).ToRendarioType().GetValue(TimeUnit.Seconds));
            Assert.Equal(1E-6, new Dwell(1E-6, TimeUnit.Seconds).ToQuantity().RawValue);

            // Only X and Y carry over to the stage position; the 5E-3 and 0.1 values are dropped.
            var stage = new Position(1E-3, -2E-3, 5E-3, 0.1, null, null).ToStageXY();
            Assert.Equal(new[] { 1E-3, -2E-3 }, new[] { stage.X, stage.Y });
            var back = new StageXYPosition(3E-3, 4E-3).ToBasePosition();
            Assert.Equal(new[] { 3E-3, 4E-3 }, new[] { back.X.Value.Meters, back.Y.Value.Meters });
            // Going back from a stage position sets only X and Y, leaving Z null.
            Assert.Null(back.Z);
        }

        [Fact]
        public void PossibleStatesAreTheNamesOfThePluginStates()
        {
            // Assert.Equal compares sequences, so this also fixes the order of the names.
            Assert.Equal(new[] { "Idle", "Running", "Paused", "Aborted" }, SemPluginStateStates.GetPossibleStates());
        }
    }
}
