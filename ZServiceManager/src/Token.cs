/*
 * Holds the bearer token read from the login response JSON.
 */
namespace ZService.Manager
{
    public class Token
    {
        public string token { get; set; }
    }
}
