namespace ComanderoMovil.Services
{
    /// <summary>
    /// File access of the device; App registers it with the DependencyService.
    /// </summary>
    public interface IFileHelper
    {
    }
}
