/*
 * Runs a modal popup with a title, message, OK and cancel buttons and an optional progress slider.
 * It either waits for a button or covers an API request until that request's callback fires.
 * Visibility is reference-counted: each show raises showCount and each Hide lowers it, and the
 * object is deactivated only when the count reaches zero, one frame later. Popups flagged
 * fromBundle are destroyed on hiding instead of being kept inactive.
 */
using System;
using System.Collections;
using UnityEngine;
using Zenrilin.Support;

[AddComponentMenu("Zenrilin/Popup/CommonPopup")]
public class CommonPopup : MonoBehaviour
{
    /// <summary>
    /// Bit flags tested with &amp;: OK_CANCEL is 3, so 3 &amp; 1 shows OK and 3 &amp; 2 shows
    /// cancel; NONE hides both.
    /// </summary>
    public enum ButtonType
    {
        NONE,
        OK = 1,
        CANCEL = 2,
        OK_CANCEL = 3
    }

    public UILocalize TitleLocalize;
    public UILocalize MessageLocalize;

    public UISlider ProgressSlider;
    public GameObject DimBG;
    public GameObject OkButton;
    public GameObject CancelButton;

    [HideInInspector]
    public bool fromBundle;

    protected Action okAction;
    protected Action cancelAction;

    bool progressing;
    int showCount;

    /// <summary>
    /// Puts the popup at a fixed local z of -300, whatever depth the prefab had.
    /// </summary>
    void Awake()
    {
        Vector3 pos = transform.localPosition;
        pos.z = -300;
        transform.localPosition = pos;
    }

    public string LocalizedTitle
    {
        get { return TitleLocalize.GetComponent<UILabel>().text; }
    }

    public string Title
    {
        get { return TitleLocalize.key; }
        set { TitleLocalize.key = value; }
    }

    public string LocalizedMessage
    {
        get { return MessageLocalize.GetComponent<UILabel>().text; }
    }

    /// <summary>
    /// Unlike Title, setting this key re-localizes the label at once.
    /// </summary>
    public string Message
    {
        get { return MessageLocalize.key; }
        set { MessageLocalize.key = value; MessageLocalize.Localize(); }
    }

	public float Progress
	{
		get { return ProgressSlider.sliderValue; }
		set { ProgressSlider.sliderValue = value; }
	}

    public void OnClickOk()
    {
        Hide();

        // Hide first for the case where okAction opens another pop-up
        if (okAction != null)
        {
            okAction();
        }
    }

    /// <summary>
    /// Cancel runs its action before hiding, the reverse of the OK order.
    /// </summary>
    void OnClickCancel()
    {
        if (cancelAction != null)
        {
            cancelAction();
        }

        Hide();
    }

    public void OnClickForceCancel()
    {
        if (cancelAction != null)
        {
            cancelAction();
        }

        ForceHide();
    }

    /// <summary>
    /// Ignored while a request is in progress; otherwise it acts as cancel when the cancel button
    /// is shown and as OK when it is not.
    /// </summary>
    void OnBackButtonPressed()
    {
        if (!progressing)
        {
            if (CancelButton != null && CancelButton.activeSelf)
            {
                OnClickCancel();
            }
            else
            {
                OnClickOk();
            }
        }
    }

    public void Show(Action okAction = null, Action cancelAction = null)
    {
        this.okAction = okAction;
        this.cancelAction = cancelAction;

        Show_();
    }

    /// <summary>
    /// An OK label without UILocalize gets the localized "BTN_OK" text, which restores the default
    /// after the buttonText overload has removed the UILocalize.
    /// </summary>
    public void Show(ButtonType buttonType, string message, Action okAction = null, Action cancelAction = null)
    {
        if (OkButton != null)
        {
            UILabel[] label = OkButton.GetComponentsInChildren<UILabel>(true);
            if (label.Length > 0)
            {
                UILocalize localize = label[0].gameObject.GetComponent<UILocalize>();
                if (localize == null)
                {
                    label[0].text = Localization.Localize("BTN_OK");
                }
            }

            OkButton.SetActive((buttonType & ButtonType.OK) == ButtonType.OK);
        }

		if (CancelButton != null)
		{
			CancelButton.SetActive((buttonType & ButtonType.CANCEL) == ButtonType.CANCEL);
		}

        Message = message;

        Show(okAction, cancelAction);
    }

    /// <summary>
    /// Destroys the label's UILocalize so it cannot overwrite the custom text.
    /// </summary>
    public void Show(ButtonType buttonType, string message, Action okAction, Action cancelAction, string buttonText)
    {
        if (OkButton != null)
        {
            UILabel[] label = OkButton.GetComponentsInChildren<UILabel>(true);
            if (label.Length > 0)
            {
                UILocalize localize = label[0].gameObject.GetComponent<UILocalize>();
                if (localize != null)
                {
                    Destroy(localize);
                }

                Debug.Log(buttonText);
                label[0].text = buttonText;
            }

            OkButton.SetActive((buttonType & ButtonType.OK) == ButtonType.OK);
        }

        if (CancelButton != null)
        {
            CancelButton.SetActive((buttonType & ButtonType.CANCEL) == ButtonType.CANCEL);
        }

        Message = message;

        Show(okAction, cancelAction);
    }

    /// <summary>
    /// Sets progressing so the back button is ignored until Hide. Both callbacks hide first. The
    /// error handler's result is returned to request.Send, or false when no handler is given.
    /// </summary>
    public Coroutine ShowProgress<T>(ApiRequest request, Action<T> action = null, Func<int, string, bool> errorHandler = null)
    {
        progressing = true;

        Show_();

        return StartCoroutine(request.Send((T res) =>
        {
            Hide();
            if (action != null)
            {
                action(res);
            }
        }, (int code, string message) =>
        {
            Hide();
            if (errorHandler != null)
            {
                return errorHandler(code, message);
            }

            return false;
        }));
    }

    /// <summary>
    /// The same for a request whose result type is fixed by the factory, so the callback's type
    /// need not be written at the call.
    /// </summary>
    public Coroutine ShowProgress<T>(ApiRequest<T> request, Action<T> action = null, Func<int, string, bool> errorHandler = null)
    {
        return ShowProgress<T>((ApiRequest)request, action, errorHandler);
    }

    public Coroutine ShowProgress(ApiRequest request, Action action = null, Func<int, string, bool> errorHandler = null)
    {
        progressing = true;

        Show_();

        return StartCoroutine(request.Send(() =>
        {
            Hide();
            if (action != null)
            {
                action();
            }
        }, (int code, string message) =>
        {
            Hide();
            if (errorHandler != null)
            {
                return errorHandler(code, message);
            }

            return false;
        }));
    }

    /// <summary>
    /// Waiting a frame lets a Show made in the same frame, such as from an OK action, raise
    /// showCount again, and the check then keeps the popup open. For example, the count is 1, OK
    /// hides to 0, the action shows back to 1, and nothing is deactivated.
    /// </summary>
    IEnumerator DelayedHide()
    {
        yield return null;

        if (showCount <= 0)
        {
            this.gameObject.SetActive(false);
            DestroyIfFromBundle();
        }
    }

    void Show_()
    {
        showCount++;

        // DimBG appears only when SceneManager reports at least one active panel.
        if (DimBG != null && SceneManager.Instance != null)
        {
            DimBG.SetActive(SceneManager.Instance.ActivePanelCount > 0);
        }

        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Each call undoes one Show_. With two overlapping ShowProgress calls the count goes 2, 1, 0,
    /// and only the second completion hides. The count is clamped at 0, so extra calls do not push
    /// it negative.
    /// </summary>
    public virtual void Hide()
    {
        progressing = false;

        if (--showCount <= 0)
        {
            showCount = 0;

            if (this.gameObject.activeSelf)
            {
                if (this.gameObject.activeInHierarchy)
                {
                    StartCoroutine(DelayedHide());
                }
                else
                {
                    // A coroutine cannot start on an object inactive in the hierarchy, so the
                    // popup is deactivated right away.
                    this.gameObject.SetActive(false);
                    DestroyIfFromBundle();
                }
            }
        }
    }

    /// <summary>
    /// Zeroing first makes the following Hide drop to -1, clamp to 0 and hide, however many shows
    /// are pending.
    /// </summary>
    public void ForceHide()
    {
        showCount = 0;

        Hide();
    }

    protected void DestroyIfFromBundle()
    {
        if (fromBundle)
        {
            UnityEngine.Debug.LogWarning("GameObject Destroyed From Bundle" + this.gameObject.name);
            GameObject.Destroy(this.gameObject);
        }
    }
}
