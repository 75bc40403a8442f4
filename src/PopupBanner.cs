/*
 * Shows the server's image notices one at a time before the inventory load, skipping those the
 * player chose to hide for a day. Show fetches the list. ShowNextNotice drops the current notice
 * and shows the next one that is not suppressed, and its image is downloaded into the banner
 * texture. When no notices remain, it hides the loading popup, shows the mark objects and starts
 * the inventory load. Suppression lives in PlayerPrefs: "Banner" holds notice numbers, each
 * followed by "|", and "Banner-<num>" holds the timestamp when that notice may show again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Zenrilin.Support;
using Zenrilin.Util;
using Zenrilin.Model;

public class PopupBanner : PanelBase
{
    public UIImageButton closeButton;
    public UICheckbox checkBox;
    public GameObject markObject1;
    public GameObject markObject2;

    private List<Texture2D> textures;

    private GameObject banner;
    private GameObject bannerImage;
        
    void Awake()
    {
        textures = new List<Texture2D>();

        // The banner stays hidden until its image has loaded.
        banner = transform.FindChild("Banner").gameObject;
        banner.SetActive(false);

        bannerImage = transform.FindChild("Banner/BannerImage").gameObject;
        bannerImage.SetActive(true);

        gameObject.SetActive(true);
    }

    private List<ImagePopupNotice> popupNotices;
    private ImagePopupNotice noticeShown;

    /// <summary>
    /// Resets the close button, checkbox and marks for this notice; a null notice ends the
    /// sequence.
    /// </summary>
    public void Show(ImagePopupNotice n)
    {
        banner.SetActive(false);
        closeButton.isEnabled = true;
        checkBox.isChecked = false;

        if (markObject1)
        {
            markObject1.SetActive(false);
        }
        if (markObject2)
        {
            markObject2.SetActive(false);
        }

        // 로딩 아이콘 활성화
        noticeShown = n;
        if (noticeShown != null)
        {
            StartCoroutine(LoadBannerImage(noticeShown.imgUrl));
        }
        else
        {
            NoMoreImage();
        }
    }

    private void ShowNextNotice()
    {
        if (noticeShown != null)
        {
            popupNotices.Remove(noticeShown);
        }
        //다음 배너가 있을경우 : 다운로드
        noticeShown = null;
        // A list that is null or empty, or whose first entry has no image URL, ends the sequence.
        if ((popupNotices != null) && (popupNotices.Count > 0) && (!string.IsNullOrEmpty(popupNotices[0].imgUrl)))
        {
            // A suppressed notice is removed and the method recurses until it finds one to show or
            // runs out.
            if (HasBannerKey(popupNotices[0].num.ToString()) == true)
            {
                popupNotices.RemoveAt(0);
                ShowNextNotice();
                return;
            }
            Show(popupNotices[0]);
        }
        else
        {
            NoMoreImage();
        }
    }

    private void NoMoreImage()
    {
        this.SceneManager.Popup<LoadingPopup>().Hide();

        //다음 배너가 없을 경우
        banner.SetActive(false);
        if (markObject1)
        {
            markObject1.SetActive(true);
        }
        if (markObject2)
        {
            markObject2.SetActive(true);
        }
        StartCoroutine(this.SceneManager.LoginManager.LoadInventory());
    }

    private void onClickBanner()
    {
        //배너를 눌렀을 경우
        if ((noticeShown != null) && (!string.IsNullOrEmpty(noticeShown.linkUrl)))
        {
            Application.OpenURL(noticeShown.linkUrl);
        }
    }

    private IEnumerator LoadBannerImage(string url)
    {
        // The loading popup covers the download. onLoadBinary hides it, and the banner is shown
        // once the request ends.
        this.SceneManager.Popup<LoadingPopup>().Show(null, null);
        yield return StartCoroutine(ApiRequestFactory.GetBannerImage(url).GetBinary(onLoadBinary));
        banner.SetActive(true);
    }

    private void onLoadBinary(byte[] data)
    {
        // The 1×1 size is a placeholder; LoadImage resizes the texture to the decoded image.
        var texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        texture.LoadImage(data);

        bannerImage.renderer.material.mainTexture = texture;
        bannerImage.renderer.material.shader = Shader.Find("Unlit/Premultiplied Colored");

        this.SceneManager.Popup<LoadingPopup>().Hide();
    }
    public override void Show(params object[] param)
    {
        base.Show(param);

        // 배너를 보여줄 때 Key Value를 정리하고 들어감
        CleanBannerKey();
        
        // The notice list is requested through the loading popup, and onLoadCompleteNotices starts
        // the sequence.
        this.SceneManager.Popup<LoadingPopup>().ShowProgress(ApiRequestFactory.GetImagePopupNotice(), onLoadCompleteNotices, onErrorLoadNotice);
    }

    void onLoadCompleteNotices(List<ImagePopupNotice> notices)
    {
        popupNotices = notices;
        ShowNextNotice();        
    }

    bool onErrorLoadNotice(int code, string msg)
    {
        // Returning false leaves every error unhandled here.
        return false;
    }

    // UI event methods

    private void OnClickClose()
    {
        if (noticeShown != null)
        {
            // Disabled so a second tap cannot skip a notice; Show enables it again for the next
            // one.
            closeButton.isEnabled = false;
            if (checkBox.isChecked == true)
            {
                // With the box checked, the notice stays hidden until 23 hours from now.
                System.Int64 nextShow = FunctionUtil.DateTimeToJavaTimeStamp(System.DateTime.Now.AddHours(23));
                AddBannerKey(noticeShown.num.ToString());
                string bannerKeyText = string.Format("Banner-{0}", noticeShown.num);
                PlayerPrefs.SetString(bannerKeyText, nextShow.ToString()); // 해당 배너 하루 보지않음
                PlayerPrefs.Save();
            }
        }

        ShowNextNotice();
    }

    //
    // separated by "|"
    //

    //특정 팝업 다시보지 않기 제거
    private void CleanBannerKey()
    {
        // Walks every stored number. An expired timestamp, an unparseable value or a missing
        // per-notice key removes that number from the list.
        string bannerKeyValue = GetBannerKeyValue();
        string[] keyArray = bannerKeyValue.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string key in keyArray)
        {
            string bannerKeyText = string.Format("Banner-{0}", key);
            if (PlayerPrefs.HasKey(bannerKeyText))
            {
                try
                {
                    System.Int64 dateVal = System.Convert.ToInt64(PlayerPrefs.GetString(bannerKeyText));
                    System.Int64 dateNow = FunctionUtil.DateTimeToJavaTimeStamp(System.DateTime.Now);

                    if (dateVal <= dateNow)
                    {
                        PlayerPrefs.DeleteKey(bannerKeyText);
                        DeleteBannerKey(key);
                    }
                }
                catch
                {
                    PlayerPrefs.DeleteKey(bannerKeyText);
                    DeleteBannerKey(key);
                }
            }
            else
            {
                DeleteBannerKey(key);
            }
        }
    }

    private string GetBannerKeyValue()
    {
        // A missing list key is created empty, so later reads and appends find it.
        string bannerKeyText = string.Format("Banner");
        if (PlayerPrefs.HasKey(bannerKeyText) == false)
        {
            PlayerPrefs.SetString(bannerKeyText, string.Empty);
            PlayerPrefs.Save();
            return string.Empty;
        }

        return PlayerPrefs.GetString(bannerKeyText);
    }

    //redmine #14010 특정 팝업공지보지않기
    private void AddBannerKey(string key)
    {
        if (HasBannerKey(key) == false)
        {
            string bannerKeyValue = GetBannerKeyValue();
            // Appends with a trailing "|", so "12|" plus key 15 becomes "12|15|".
            PlayerPrefs.SetString("Banner", bannerKeyValue + key.Trim() + "|");
            PlayerPrefs.Save();
        }
    }

    private void DeleteBannerKey(string key)
    {
        key = key.Trim();

        if (HasBannerKey(key) == true)
        {
            string bannerKeyValue = GetBannerKeyValue();

            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            // Rebuilds the list from the other entries, each still followed by "|".
            string[] keyArray = bannerKeyValue.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string k in keyArray)
            {
                if (k == key)
                {
                    continue;
                }
                strBuilder.Append(k + "|");
            }

            PlayerPrefs.SetString("Banner", strBuilder.ToString());
            PlayerPrefs.Save();
        }
    }

    private bool HasBannerKey(string key)
    {
        string bannerKeyValue = GetBannerKeyValue();

        string k = key.Trim() + "|";

        // Prefixing "|" makes an entry match only in full: for the list "15|", key 5 searches for
        // "|5|" in "|15|" and is not found.
        return ("|" + bannerKeyValue).Contains("|" + k);
    }
}
