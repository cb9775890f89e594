namespace Engine.SlotMachine
{
    public class SlotMachine
    {
        // The "ManagedUpDown" experiment's values.
        public enum ManagedMode { Off, New, Variable }
    }
}
