/*
 * Abstracts reading the current UTC time so callers can substitute implementations.
 */
using System;

namespace Garbenia.EAC.Utilities.DateTime
{
    public interface IDateTime
    {
        System.DateTime GetNowAsUtc();
    }
}
