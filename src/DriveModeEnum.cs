/*
 * Drive modes CheckDriveMode can report; UNKNOWN covers every other answer.
 */
namespace BootLoader.IO
{
    public enum DriveModeEnum
    {
        APP,
        BOOT,
        UNKNOWN
    }
}
