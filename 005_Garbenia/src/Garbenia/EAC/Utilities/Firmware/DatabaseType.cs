/*
 * Byte codes for database kinds. Several names are aliases for the same value, and NOT_SET and
 * POINTS are both 0, so a zero value cannot tell them apart.
 */
namespace Garbenia.EAC.Utilities.Firmware
{
    public enum DatabaseType : byte
    {
        NOT_SET = 0,
        POINTS = 0,
        CARD_INDEX = 1,
        CARDINDEX = 1,
        CARD_INFO = 2,
        CARDINFO = 2,
        WIEGAND = 3,
        HOLIDAY = 4,
        SCHEDULE_INDEX = 5,
        SCHEDINDEX = 5,
        SCHEDULE = 6,
        SCHED = 6,
        USER_GROUP = 7,
        USERGROUP = 7,
        EVENT_LOG = 8,
        EVENTLOG = 8,
        CALENDAR = 9,
        DEVICES = 10
    }
}
