/*
 * Converts between the base Position and StageXYPosition. Only X and Y carry over, and the other
 * four Position slots are left null.
 */
using Rendario.Applications.Perseus.Base.Types;
using Plugin.SEM.Interfaces.DataStructures;

namespace Plugin.SEM.Infrastructure
{
    public static class PositionExtensions
    {
        public static StageXYPosition ToStageXY(this Position pos)
        {
            // Reads each axis in meters.
            return new StageXYPosition(pos.X.Value.Meters, pos.Y.Value.Meters);
        }

        public static Position ToBasePosition(this StageXYPosition pos)
        {
            return new Position(pos.X, pos.Y, null, null, null, null);
        }
    }
}
