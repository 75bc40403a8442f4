namespace Zenrilin.Model
{
    /// <summary>
    /// OnApplicationPause state form
    /// </summary>
    public class ApplicationPauseData
    {
        /// <summary>
        /// Seconds since startup when the application paused.
        /// </summary>
        public float timeSinceStart;
    }
}
