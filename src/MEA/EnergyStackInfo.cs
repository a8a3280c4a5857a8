namespace Rendario.Applications.Perseus.Plugin.SEM.MEAProcessing
{
    /// <summary>
    /// The energies of one multi-energy stack and the order they are processed in.
    /// </summary>
    public class EnergyStackInfo
    {
        public int Ne { get; set; }

        public int RefEnergyIndex { get; set; }

        public int[] OrderedEnergyPositions { get; set; }
    }
}
