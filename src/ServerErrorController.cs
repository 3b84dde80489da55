/*
 * Compares a web-service status with WebServiceStatus.Status.OK.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerErrorController
{
	public static void ShowServerError (WebServiceStatus.Status status)
	{
		if (status != WebServiceStatus.Status.OK) {
 		}
	}
}
