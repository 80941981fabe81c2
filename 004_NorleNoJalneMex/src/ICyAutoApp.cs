namespace NorleNo.JalneMex
{
    public interface ICyAutoApp
    {
    }
}
