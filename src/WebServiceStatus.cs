/// <summary>
/// How WebServiceController read an answer: OK when the envelope's error is 0, ERROR for any other
/// error, INTERNET_ERROR when the server could not be reached, SERVER_EXCEPTION for an HTTP 5xx.
/// </summary>
public class WebServiceStatus
{
    public enum Status
    {
        OK,
        ERROR,
        INTERNET_ERROR,
        SERVER_EXCEPTION
    }
}
