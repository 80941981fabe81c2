namespace NorleNo.JalneMex
{
    public enum CyAutoFwkFindLookIn
    {
    }
}
