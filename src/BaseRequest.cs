using UnityEngine;

/// <summary>
/// Base of every web-service request body: WebServiceController.SendPostRequest posts the form
/// this returns.
/// </summary>
public abstract class BaseRequest
{
    public abstract WWWForm GetWWWForm();
}
