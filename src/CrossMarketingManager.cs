/*
 * Shows a cross-promotion popup once a saved count of remaining launches has dropped to zero.
 * Start runs the check once per process, guarded by the static `checkLogin`, and only when the
 * network is reachable. It first reads the counter from ObscuredPrefs, which seeds it with
 * `willShowAfterRetension` on first use. While the counter is above zero it is decremented
 * instead. At zero the game id is posted to GetDataURL, the image and store link are read from the
 * JSON reply, and the image is downloaded and animated in. GoMarket opens the stored link and
 * UIOut hides the canvas.
 */
using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;
using DG.Tweening;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class CrossMarketingManager : MonoBehaviour {

    public string GetDataURL = "http://203.0.113.10/get_url";
    private const string key = "game_id";
    private const int value = 26;
    public RawImage img;

    public GameObject crossCanvas;

    /// <summary>
    /// Stays null until a post reply is parsed.
    /// </summary>
    string MarketURL;

    JSONObject json = new JSONObject();
    const string WILL_SHOW_AFTER_RETENSION_KEY = "ShowAfterRetension";
    int width = 400;
    int height = 600;

    [Range(0, 10)]
    public int willShowAfterRetension = 5;

    /// <summary>
    /// Static, so the check survives scene reloads; it is set even when offline, so an offline
    /// start does not retry later in the same run.
    /// </summary>
    public static bool checkLogin = false;

    // Use this for initialization
    void Start () {
        if (!checkLogin)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
		        // With the default of 5: launches one to five store 4, 3, 2, 1, 0, and the sixth
		        // reads 0 and fetches; nothing changes the stored value after that, so every later
		        // online launch fetches too.
		        if (getwillShowAfterRetensionPref() <= 0)
                {
			        StartCoroutine (post ());
                }
                else
                {
		       	    decreaseShowAfterRetensionPref();
                }
            }
            checkLogin = true;
        }
	}

    public void GoMarket()
    {
        Application.OpenURL(MarketURL);
    }

    public void UIOut()
    {
        crossCanvas.SetActive(false);
    }

    IEnumerator post()
    {
        WWWForm form = new WWWForm();
        form.AddField(key, value); 
        WWW www = new WWW(GetDataURL, form);
	
        yield return www;
        if (www.error == null)
        {
            JSONObject json = JSONObject.Parse(www.text);
            // The download yields before it touches the canvas, so MarketURL, set on the next line
            // in the same frame, is ready before the popup appears.
            StartCoroutine(GetTexture(json.GetString("game_img")));
            MarketURL = json.GetString("game_android_url");
        }
        else
        {
            Debug.Log("WWW Error: " + www.error);
        }
        www.Dispose();
    }


    /// <summary>
    /// Only a successful download activates the canvas, fading its background to 0.6 alpha over one
    /// second and scaling the image from zero to full size over 1.5 seconds; on an error the canvas
    /// stays as it was.
    /// </summary>
    IEnumerator GetTexture(string link)
    {
        WWW www = new WWW(link);
        yield return www;

        if (www.error == null)
        {
            img.texture = www.texture;
            crossCanvas.gameObject.SetActive(true);
            crossCanvas.GetComponent<Image>().DOFade(0.6f, 1f).SetEase(Ease.Linear);
            img.transform.localScale = Vector3.zero;
            img.transform.DOScale(new Vector3(1,1,1), 1.5f).SetEase(Ease.InOutBack);
        }
        else
        {
            yield return null;
        }

        www.Dispose();
        www = null;

    }

    // 노출 전까지 남은 실행 횟수를 가져온다
    private int getwillShowAfterRetensionPref()
    {
        // The first read stores the inspector value, so the countdown starts from it.
        if (!ObscuredPrefs.HasKey(WILL_SHOW_AFTER_RETENSION_KEY))
        {
            ObscuredPrefs.SetInt(WILL_SHOW_AFTER_RETENSION_KEY, willShowAfterRetension);
           
        }

        return ObscuredPrefs.GetInt(WILL_SHOW_AFTER_RETENSION_KEY);
    }

    // 남은 실행 횟수를 1 감소
    private void decreaseShowAfterRetensionPref()
    {
        if (!ObscuredPrefs.HasKey(WILL_SHOW_AFTER_RETENSION_KEY))
        {
            ObscuredPrefs.SetInt(WILL_SHOW_AFTER_RETENSION_KEY, willShowAfterRetension);
        }
        // No lower bound is applied, but Start calls this only when the stored value is above
        // zero, so it stops at zero.
        ObscuredPrefs.SetInt(WILL_SHOW_AFTER_RETENSION_KEY, ObscuredPrefs.GetInt(WILL_SHOW_AFTER_RETENSION_KEY) - 1);
        Debug.Log("CrossCount   " + WILL_SHOW_AFTER_RETENSION_KEY);
    }
}
