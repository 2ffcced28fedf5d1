/*
 * Contract for a form field that reports error messages and checks its own validity.
 */
namespace Meldaza
{
    public interface IFormElement
    {
        string[] ErrorMessages { get; }
        bool CheckIsValid(bool validate = true, CheckType checkType = CheckType.Both);
    }
}
