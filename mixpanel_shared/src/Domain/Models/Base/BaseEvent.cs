/*
 * Shared root of every tracked payload; Time is reset to UTC now at send.
 */
using System;

namespace mixpanel_shared.Domain.Models.Base
{
    class BaseEvent
    {
        public DateTime Time { get; set; }
    }
}
