/*
 * Session load outcomes; Ok is 0 and the other three follow as 1 to 3.
 */
namespace OBRAZO.Session
{
    public enum SessionErrors
    {
        Ok = 0,
        EmptySessionDir,
        MissingProductInfo,
        MissingSessionFile
    }
}
