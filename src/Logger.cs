/*
 * Declares the three log severity levels, Info, Warning and Error.
 */
namespace Engine
{
    public static class Logger
    {
        public enum LogLevel { Info, Warning, Error }
    }
}
