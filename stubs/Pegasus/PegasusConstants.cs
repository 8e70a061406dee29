// Replacement for the Pegasus asset (camera flythroughs): its constants and enums. The enum order is the
// order of the integers that saved path files hold.
namespace Pegasus
{
    public static class PegasusConstants
    {
        public enum FlythroughType { SingleShot, Looped }

        public enum FlythroughEndAction { StopFlythrough, QuitApplication, PlayNextPegasus }

        public enum FlythroughState { Stopped, Initialising, Started, Paused }

        public enum LookatType { Path, Target }

        public enum SpeedType { ReallySlow, Slow, Medium, Fast, ReallyFast, Stratospheric, Custom }

        /// <summary>Speed in metres per second of a preset (the stand-in's own values); Custom keeps the given speed.</summary>
        public static float SpeedOf(SpeedType type, float customSpeed)
        {
            switch (type)
            {
                case SpeedType.ReallySlow: return 0.5f;
                case SpeedType.Slow: return 2f;
                case SpeedType.Medium: return 5f;
                case SpeedType.Fast: return 10f;
                case SpeedType.ReallyFast: return 25f;
                case SpeedType.Stratospheric: return 100f;
                default: return customSpeed;
            }
        }
    }
}
