/*
 * Starts Google Play sign-in from the login screen: StartGame turns on the loading state and calls
 * Social.localUser.Authenticate, whose callback hands the result to postLogin. Success loads
 * player data through GP_MainManager, while failure turns loading off and shows an error message.
 */
using UnityEngine;
using UnityEngine.UI;

public class GP_LoginManager : MonoBehaviour {

    public Text errorTxt;

	void Start () {

	}



    void Update () {
		
	}

    public void StartGame()
    {
        GP_MainManager.Instance.setLoadingState(true);
        Social.localUser.Authenticate((bool success, string msg) =>
        {
            Debug.Log(" - Social:SingIn= " + success);
            Debug.Log(" - Msg = " + msg);
            postLogin(success);
        });
    }

    public void postLogin(bool isSuccess)
    {
        if(isSuccess)
        {
            Debug.Log("로그인 성공!");

            GP_MainManager.Instance.loadPlayerData();

        }
        else
        {
            Debug.Log("로그인 실패!");

            GP_MainManager.Instance.setLoadingState(false);
            errorTxt.text = "Google Play Login Error, Please Check Google Play Settings";
            errorTxt.gameObject.SetActive(true);
        }
    }
}
