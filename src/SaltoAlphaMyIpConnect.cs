/*
 * Sends one HTTP GET command at a time to the suit's web address and records the reply in status.
 * Callers start it through tryCall or SetSuit2Me, which run Call as a coroutine. While a request
 * is in flight, outgoingcall keeps a new one from starting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SaltoAlphaMyIpConnect : MonoBehaviour
{
    public enum command
    {
        ping, set_ip, get_osc_ip, get_suitname,set_name,restart,start,stop, reboot, shutdown
    }
    public command sendcmd;

    public string myIp
    {
        get
        {

            // The machine name plus the .Local suffix, the host name that SetSuit2Me sends to the
            // suit.
            return System.Environment.MachineName + ".Local";
        }
    }

    public string suitURL = "http://salto-suit-1.local:5000"; 
    public string inputvalue = "";

    public string lastReturn;
    public string status;

    bool outgoingcall;

    IEnumerator Call(command cmd,string input, bool silent = false)
    {
        if(!outgoingcall)
        {
            outgoingcall = true;
            // The previous status is kept in lastReturn before it is overwritten.
            lastReturn = status;
            // The URL is the base address plus the command's enum name. set_ip and set_name append
            // input as one more path segment, and ping requests the base address alone.
            string send = suitURL + "/" + cmd;
            if(cmd == command.set_ip || cmd == command.set_name)
            {
                send = send + "/" + input;
            }else if(cmd == command.ping)
            {
                send = suitURL;
            }
            status = "command: "+cmd.ToString();
            WWW www = new WWW(send);
            yield return www;

            // An empty reply body counts as a failure.
            if(www.text != "")
            {
                status = "Suit: " + www.text;
            }
            else
            {
                status = "Error: no return";
                if(!silent)
                    Debug.LogWarning("Suit: " + suitURL + " not reached.");
            }

            if(!silent)
                Debug.Log(status);
        }
        outgoingcall = false;
    }

    [ContextMenu("TryCall")]
    public void tryCall()
    {
        StartCoroutine(Call(sendcmd,inputvalue));
    }
    public void tryCall(command Cmd, string Input)
    {
        StartCoroutine(Call(Cmd, Input));
    }
    public void tryCall(command Cmd)
    {
        StartCoroutine(Call(Cmd, ""));
    }

    [ContextMenu("Suit2Me")]
    public void SetSuit2Me()
    {
        StartCoroutine(Call(command.set_ip, myIp));
    }


}
