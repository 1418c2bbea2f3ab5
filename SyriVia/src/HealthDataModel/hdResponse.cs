using System;

namespace HealthDataModel
{
    /// <summary>
    /// The outcome of a write. Message is set by the caller on success; SetException puts the
    /// error message in its place.
    /// </summary>
    public class hdResponse
    {
        public string Message { get; set; }

        public void SetException(Exception e)
        {
            Message = e.Message;
        }
    }
}
