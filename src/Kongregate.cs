/*
 * Connects the game to the page's kongregateUnitySupport JavaScript object. Start asks the page to
 * initialise that API and to answer by calling OnKongregateAPILoaded on this object. The answer is
 * a "userId|username|token" string, which is copied into static fields and into GameManager. The
 * static submit and login helpers do nothing until those fields mark the page as present or the
 * user as a guest.
 */
using System;
using UnityEngine;

[Serializable]
public class Kongregate : MonoBehaviour
{
    public static Kongregate instance;
    public static bool isKongregate;
    public static int userId;
    public bool debug;

    public static bool isGuest = true;
    public static string username = "Guest";
    public static string gameAuthToken = string.Empty;

    public void Start()
    {
        // Only the first instance sends the request; later ones leave instance unchanged.
        if (instance == null)
        {
            // The typeof guard makes the call do nothing on other pages, leaving isKongregate
            // false; the reply is addressed by this object's name, so renaming it breaks the
            // callback.
            Application.ExternalEval("if(typeof(kongregateUnitySupport) != 'undefined'){kongregateUnitySupport.initAPI('" + gameObject.name + "', 'OnKongregateAPILoaded');};");
            instance = this;
        }
    }

    public void OnKongregateAPILoaded(string userInfoString)
    {
        isKongregate = true;
        // Expects three fields; fewer throw an IndexOutOfRangeException, and a non-numeric first
        // field makes int.Parse throw.
        var userInfoArray = userInfoString.Split('|');
        userId = int.Parse(userInfoArray[0]);
        // A guest visitor comes with user id 0.
        isGuest = userId == 0;
        username = userInfoArray[1];
        gameAuthToken = userInfoArray[2];
        GameManager.playername = username;
        GameManager.userid = userId.ToString();
    }

    public void OnGUI()
    {
        if (debug) 
        {
            GUILayout.BeginArea(new Rect(Screen.width / 2 - 256, 0, 256, 256));
            GUILayout.Label(isKongregate.ToString());
            GUILayout.Label(userId.ToString());
            GUILayout.Label(username);
            GUILayout.Label(gameAuthToken);
            GUILayout.EndArea();
        }
    }

    public static void SubmitStatistic(string stat, int val)
    {
        if (isKongregate)
        {
            Application.ExternalCall("kongregate.stats.submit", stat, val);
        }
    }

    public static void ShowLogin()
    {
        if (isGuest)
        {
            Application.ExternalCall("kongregate.services.showSignInBox");
        }
    }
}
