/*
 * Holds a login response: a status code, a charge flag and a message.
 */
using System;
using UnityEngine;

[Serializable]
public class MLoginData
{

    public int login_status;
    public int is_charge;
    public string msg;
}
