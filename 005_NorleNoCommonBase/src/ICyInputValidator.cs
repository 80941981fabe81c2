namespace NorleNo.Common.Base
{
    /// <summary>
    /// Checks the text a user typed into an input field.
    /// </summary>
    public interface ICyInputValidator
    {
        bool IsValid(string input);
    }
}
