/*
 * Page display states with explicit values 0 to 2, each tagged with a Description attribute.
 */
using System.ComponentModel;

namespace Meldaza
{
    public enum PageState
    {
        [Description("Normal")]
        Normal = 0,

        [Description("Error")]
        Error = 1,

        [Description("Empty")]
        Empty = 2
    }
}
