/*
 * On start, runs a fixed script of HTTP requests against PHP endpoints under one root URL: it
 * writes user data, reads it back, toggles users between locked and unlocked, and logs the
 * unlocked-user list next to the ids it expects. Each helper coroutine builds a form, yields until
 * the request finishes, then logs the response text or a warning. TestApi nests them with yield
 * return StartCoroutine, so each request completes before the next starts, and the expected lists
 * rely on that order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestCalls : MonoBehaviour
{
    /// <summary>
    /// Endpoint file names are appended directly to this root, so it must end with a slash.
    /// </summary>
    private string rootUrl = "http://192.168.0.139/server/";

    void Start()
    {
        StartCoroutine(TestApi());
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator TestApi()
    {
        yield return StartCoroutine(SetUserData(2, "content 1"));
        yield return StartCoroutine(GetUserData(2));
        yield return StartCoroutine(SetUserData(2, "new content 1"));
        yield return StartCoroutine(GetUserData(2));
        for (int i = 3; i < 10; i++)
        {
            yield return StartCoroutine(SetUserData(i, "content " + i));
        }
        for (int i = 2; i < 10; i++)
        {
            yield return StartCoroutine(UnlockUser(i));
        }
        Debug.Log("Expecting 2 3 4 5 6 7 8 9");
        yield return StartCoroutine(GetUnlockedUsers());

        // Locks the even ids 2, 4, 6 and 8, which leaves 3 5 7 9 unlocked.
        for (int i = 2; i < 10; i += 2)
        {
            yield return StartCoroutine(LockUser(i));
        }
        Debug.Log("Expecting 3 5 7 9");
        yield return StartCoroutine(GetUnlockedUsers());

        // Starts at 6, so only 6 and 8 are unlocked again; 2 and 4 stay locked, which gives 3 5 6
        // 7 8 9.
        for (int i = 2 * 3; i < 10; i += 2)
        {
            yield return StartCoroutine(UnlockUser(i));
        }
        Debug.Log("Expecting 3 5 6 7 8 9");
        yield return StartCoroutine(GetUnlockedUsers());
    }

    IEnumerator SetUserData(int userId, string data)
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", userId);
        form.AddField("data", data);
        WWW www = new WWW(rootUrl + "set_user_data.php", form);
        yield return www;
        // An empty error means success, and a set call then logs nothing.
        if (string.IsNullOrEmpty(www.error))
        {
        }
        else
        {
            Debug.LogWarning(www.error);
        }
    }
    IEnumerator GetUserData(int userId)
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", userId);
        WWW www = new WWW(rootUrl + "get_user_data.php", form);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Good: " + www.text);
        }
        else
        {
            Debug.LogWarning(www.error);
        }
    }

    IEnumerator LockUser(int userId)
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", userId);
        WWW www = new WWW(rootUrl + "lock_user.php", form);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
        }
        else
        {
            Debug.LogWarning(www.error);
        }
    }

    IEnumerator UnlockUser(int userId)
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", userId);
        WWW www = new WWW(rootUrl + "unlock_user.php", form);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
        }
        else
        {
            Debug.LogWarning(www.error);
        }
    }

    IEnumerator GetUnlockedUsers()
    {
        // No form is passed, so this is a plain GET, while the other helpers post form fields.
        WWW www = new WWW(rootUrl + "get_unlocked_users.php");
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Good: " + www.text);
        }
        else
        {
            Debug.LogWarning(www.error);
        }
    }
}
