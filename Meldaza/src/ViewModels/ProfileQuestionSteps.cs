/*
 * Profile-question steps, numbered 0 to 2 in declaration order.
 */
using sync_shared.Shared.Common;

namespace Meldaza.ViewModels
{
    public enum ProfileQuestionSteps
    {
        ProfileOption,
        ProfileAgeOption,
        ProfileProOption
    }
}
