/*
 * Variants of time picker. Single, at value zero, is default(TimePickerType).
 */
namespace Meldaza
{
    public enum TimePickerType
    {
        Single,
        Double,
        SmartMargin
    }
}
