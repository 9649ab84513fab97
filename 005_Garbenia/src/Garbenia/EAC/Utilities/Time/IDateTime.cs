/*
 * Supplies the current moment as a UTC DateTime through an interface.
 */
using System;

namespace Garbenia.EAC.Utilities.Time
{
    public interface IDateTime
    {
        DateTime GetNowAsUtc();
    }
}
