/*
 * Runs a gacha screen. Start waits until Show has run, then fetches the fee catalogue, pins the
 * phone objects down and may start a tutorial. Clicking a phone selects it and opens its popup. A
 * draw request passes through ConfirmGacha and then PerformClickGacha, which charges the player
 * with TakTakMoney and starts PlayGacha. PlayGacha runs the API request alongside a cut scene or
 * the vending machine, coordinated through the isDoneRequest and isPlayingCutScene flags, and then
 * shows the results. While a phone is selected or results are on screen, the header back action is
 * swapped out, and the old one is kept in prevBackAction until it is restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Zenrilin.Model;
using Zenrilin.Model.SmartAdvice;
using Zenrilin.Support;
using Zenrilin.Util;

public class GachaPanel : PanelBase
{
  public GameObject socialFeedPlaceHolder;

  /// <summary>
  /// The loops index objectPhones from 0 to 3, so at least four phones must exist. phoneCount - 1
  /// (3) is the gem machine's index, which separates the monster phones 0–2 from the gem phone.
  /// </summary>
  private int phoneCount = 4;
  private GameObject commonDimBG;
  private GameObject zoomAnimation;
  private List<ObjectPhone> objectPhones;
  private CheapGachaPopup cheapGachaPopup;
  private NepGachaPopup nepGachaPopup;
  private GemGachaPopup gemGachaPopup;
  private CutScenePlayer cutScenePlayer;
  private ResultScene resultScene;
  private EggDrop eggDrop;
  private GemVendingMachine vendingMachine;

  /// <summary>
  /// Show sets this to true, and Start polls it, so fee loading only begins after the panel has
  /// been shown.
  /// </summary>
  private bool isSceneManagerLoaded = false;
  private GatcharProduct gatcharProduct;
  private List<GatcharResult> gachaResultList;
  /// <summary>
  /// Holds a string from Show or from smart advice, such as "cheap", "nep" or "gem".
  /// ProcessParameter turns it into a phone click and then clears it.
  /// </summary>
  private object parameterObject = null;
  /// <summary>
  /// Counts OnCompletePinDown callbacks. ProcessParameter runs once the count reaches phoneCount -
  /// 1.
  /// </summary>
  private int countPinDown = 0;
  /// <summary>
  /// PlayGacha waits while this is true. It is cleared when PlayCutScene or PlayVendingMachine
  /// finishes, or early by SkipCutScene once the request is done.
  /// </summary>
  private bool isPlayingCutScene = false;
  private bool isDoneRequest = false;
  private bool isSkipped = false;
  /// <summary>
  /// This is false while the tutorial runs, which blocks OnBackButtonPressed.
  /// </summary>
  private bool enableExit = true;
  /// <summary>
  /// Holds the header back action from before this panel overrode it, so it can be put back on
  /// deselect or reset.
  /// </summary>
  private Action prevBackAction;
  /// <summary>
  /// Index of the phone opened most recently, or -1 for none. The buy-again handler in PlayGacha
  /// uses it to reopen the same phone.
  /// </summary>
  private int lastSelectedPhone = -1;

  private IEnumerator Start()
  {
    commonDimBG = transform.root.FindChild("Camera/Anchor/Popup/CommonDimBG").gameObject;
    zoomAnimation = transform.root.FindChild("Camera/Anchor/Background/ZoomAnimation").gameObject;
    
    cheapGachaPopup = transform.FindChild("CheapGachaPopup").GetComponent<CheapGachaPopup>();
    nepGachaPopup = transform.FindChild("NepGachaPopup").GetComponent<NepGachaPopup>();
    gemGachaPopup = transform.FindChild("GemGachaPopup").GetComponent<GemGachaPopup>();
    cutScenePlayer = transform.FindChild("CutScene").GetComponent<CutScenePlayer>();
    resultScene = transform.FindChild("ResultScene").GetComponent<ResultScene>();
    eggDrop = transform.FindChild("EggDrop").GetComponent<EggDrop>();

    objectPhones = new List<ObjectPhone>();
    foreach (var item in transform.GetComponentsInChildren<ObjectPhone>())
    {
      objectPhones.Add(item);
    }
    // GetComponentsInChildren returns phones in hierarchy order, so the fourth ObjectPhone child
    // must carry the GemVendingMachine.
    vendingMachine = objectPhones[3].GetComponent<GemVendingMachine>();
    Debug.Log(objectPhones.Count);

    commonDimBG.SetActive(true);

    // Waits until SceneManager exists and Show has set isSceneManagerLoaded.
    while (SceneManager == null || !isSceneManagerLoaded)
      yield return null;

    global::SceneManager.Instance.Popup("LoadingPopup").Show();

    // gatcharProduct stays null unless the Send callback fires. In that case Start stops below
    // with the loading popup hidden, and the phones never get fees or pin down.
    yield return StartCoroutine(ApiRequestFactory.GetGachaFee().Send<GatcharProduct>((r) =>
    {
      gatcharProduct = r;
    }));

    if (gatcharProduct == null)
    {
      SceneManager.Popup("LoadingPopup").Hide();
      commonDimBG.GetComponent<CommonDimBG>().Hide();
      yield break;
    }

    // Only the three monster phones get a fee. Phone index 3 is the gem machine.
    objectPhones[0].SetGachaFee();
    objectPhones[1].SetGachaFee();
    objectPhones[2].SetGachaFee();

    SetTuneGachaPanel();

    SceneManager.Popup("LoadingPopup").Hide();
    commonDimBG.GetComponent<CommonDimBG>().Hide();

    zoomAnimation.GetComponent<TweenScale>().enabled = true;
    zoomAnimation.GetComponent<TweenPosition>().enabled = true;

    // Each phone reports the end of its pin-down to OnCompletePinDown, which is how a pending
    // parameterObject gets applied.
    objectPhones.ForEach((obj) =>
    {
      obj.onCompletePinDown = OnCompletePinDown;
      obj.PinDown();
    });


    Player player = SessionUtil.FindPlayer();
    if (player != null && player.tutorialStatus == TutorialStatus.GATCHAR)
    {
      if (SceneManager.AchievementPopup != null)
      {
        SceneManager.AchievementPopup.Pause();
      }
      HeaderOptions.GachaVisible = false;
      HeaderOptions.NepVisible = false;
      HeaderOptions.BackButton = CommonHeader.HeaderOptions.BackButtonType.NONE;
      HeaderOptions.TuneVisible = false;
      HeaderOptions.EssenceVisible = false;

      AssetBundle bundle = AssetBundleManager.getAssetBundle("tutorial", true);
      if (bundle != null)
      {
        GameObject tutorial02 = bundle.Load("Tutorial_02_Gacha", typeof(GameObject)) as GameObject;
        Tutorial_02_Gacha tutorial = NGUITools.AddChild(gameObject.transform.parent.gameObject, tutorial02).GetComponent<Tutorial_02_Gacha>();
        tutorial.OnClickTutorialBanner1 += OnClickTutorialBanner1;
        tutorial.OnClickTutorialBanner2 += OnClickTutorialBanner2;
        // Exit stays blocked until the tutorial raises OnFinishTutorial.
        enableExit = false;
        tutorial.OnFinishTutorial += delegate(object sender, EventArgs e) {
          enableExit = true;
        };

        tutorial.Play();
      }
    }

    SceneManager.onCloseSmartAdviceGameObject = OnCloseSmartAdviceGameObject;

    // When smart advice shows on entering, the Show parameter is dropped. The advice's own
    // parameter arrives later through OnCloseSmartAdviceGameObject.
    if (SceneManager.SmartAdviceOnEnter())
    {
      parameterObject = null;
    }
  }

  private void ProcessParameter()
  {
    // Unknown strings and non-string values do nothing. "gem" reaches OnClickPhone4, which only
    // shows the not-open popup.
    if (parameterObject != null && parameterObject is string)
    {
      // GameObject must be turned on before SelectPhone is executed
      switch ((string)parameterObject)
      {
        case "cheap":
          OnClickPhone1();
          break;
        case "nep":
          OnClickPhone3();
          break;
        case "gem":
          OnClickPhone4();
          break;
      }
    }
    parameterObject = null;
  }

  private void OnCloseSmartAdviceGameObject(SmartAdvice obj)
  {
    parameterObject = obj.parameterObject;
    ProcessParameter();
  }

  private void OnCompletePinDown(bool pinDown)
  {
    // With phoneCount 4 the threshold is 3. The third callback runs ProcessParameter and resets
    // the counter, so the fourth callback leaves it at 1.
    if (++countPinDown >= phoneCount - 1)
    {
      countPinDown = 0;
      ProcessParameter();
    }
  }

  /// <summary>
  /// First tutorial step. It selects phone 0, pins up the others and shows nepGachaPopup with one
  /// local product: productNum -1, price 400, paid in gacha points.
  /// </summary>
  private void OnClickTutorialBanner1(object sender, EventArgs e)
  {
    for (int i = 0; i < phoneCount; i++)
    {
      if (i == 0) {
        objectPhones[i].SelectPhone();
      } else {
        objectPhones[i].PinUp();
      }
    }

    List<Product> list = new List<Product>();
    list.Add(new Product()
    {
      productNum = -1,
      name = Localization.Localize("FATHERS_GIFT"),
      price = 400,
      priceMoneyType = MoneyType.GATCHAR_POINT
    });

    nepGachaPopup.SetProducts(list);
    nepGachaPopup.Show();

    // This assumes the event sender is the Tutorial_02_Gacha that raised it.
    Tutorial_02_Gacha tutorial = sender as Tutorial_02_Gacha;
    tutorial.Proceed();
  }

  private void OnClickTutorialBanner2(object sender, EventArgs e)
  {
    StartCoroutine(OnClickTutorialBanner2C(sender, e));
  }

  /// <summary>
  /// Second tutorial step. It plays the cut scene without any API request, and builds one result
  /// per monster in the inventory, so the egg count equals the number of inventory monsters.
  /// </summary>
  private IEnumerator OnClickTutorialBanner2C(object sender, EventArgs e)
  {
    HideObjects();

    for (int i = 0; i < phoneCount; i++)
    {
      objectPhones[i].Disable();
    }

    List<GatcharResult> results = new List<GatcharResult>();
    foreach (Monster m in SceneManager.Inventory.monsters)
    {
      results.Add(new GatcharResult()
      {
        resultMonster = m
      });
    }

    isPlayingCutScene = true;
    StartCoroutine(PlayCutScene());
    while (isPlayingCutScene)
    {
      yield return null;
    }

    cutScenePlayer.Done();
    foreach (ObjectPhone phone in objectPhones)
    {
      if (phone.Selected)
      {
        phone.Sweep();
      }
    }

    yield return StartCoroutine(eggDrop.Show(results.Count));
    yield return StartCoroutine(resultScene.FadeOut());

    eggDrop.Reset();

    yield return StartCoroutine(resultScene.Show(results, false, null));
    // Resumes the achievement popup that Start paused for the tutorial.
    SceneManager.AchievementPopup.Unpause();

    Tutorial_02_Gacha tutorial = sender as Tutorial_02_Gacha;
    tutorial.Proceed();
  }

  private void SetTuneGachaPanel()
  {
    Player player = SessionUtil.FindPlayer();
    // Needs gatcharProduct to have loaded and a player to be found.
    cheapGachaPopup.SetButton(player.gatcharPoint, gatcharProduct.normalGatchars);
  }

  private void SetGemGachaPanel()
  {
    Player player = SessionUtil.FindPlayer();
    gemGachaPopup.SetButton(player.gatcharPoint, gatcharProduct);
  }

  public override void Show(params object[] param)
  {
    // Only the first parameter is kept.
    if (param.Length > 0)
      parameterObject = param[0];
    
    isSceneManagerLoaded = true;

    base.Show(param);
  }

  /// <summary>
  /// Only phone 1 checks affordability before opening. The money type picks the message key, and
  /// any other type leaves the message empty.
  /// </summary>
  public void OnClickPhone1()
  {
    Player player = SessionUtil.FindPlayer();
    if (gatcharProduct.normalGatchars.NoMoney(player))
    {
      string comment = string.Empty;

      switch (gatcharProduct.normalGatchars.priceMoneyType)
      {
        case MoneyType.GATCHAR_POINT:
          comment = "NOT_ENOUGH_GACHA";
          break;
        case MoneyType.NEP:
          comment = "NOT_ENOUGH_NEP";
          break;
        case MoneyType.TUNE:
          comment = "NOT_ENOUGH_TUNE";
          break;
        case MoneyType.ESSENCE:
          comment = "NOT_ENOUGH_ESSENCE";
          break;
      }

      SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, comment);
      return;
    }

    SetTuneGachaPanel();
    OnClickPhone(0);
  }

  /// <summary>
  /// Phones 2 and 3 open without a money check. Affordability is checked later in ConfirmGacha.
  /// </summary>
  public void OnClickPhone2()
  {
    OnClickPhone(1);
  }

  public void OnClickPhone3()
  {
    OnClickPhone(2);
  }

  /// <summary>
  /// The gem phone is never opened from here. This one popup is the whole effect for
  /// ProcessParameter "gem" and for buy-again on phone 3.
  /// </summary>
  public void OnClickPhone4()
  {
    SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, Localization.Localize("GEM_GACHA_NOT_OPEN_POPUP"));
  }

  /// <summary>
  /// Toggles the phone at index no. A selected phone is closed, which pins the others back down. An
  /// unselected phone is opened, which pins the others up.
  /// </summary>
  private void OnClickPhone(int no)
  {
    bool isSelected = objectPhones[no].Selected;

    if (isSelected)
    {
      lastSelectedPhone = -1;
      HideObjects();

      for (int i = 0; i < phoneCount; i++)
      {
        if (i == no)
        {
          objectPhones[i].DeselectPhone();
        }
        else
        {
          objectPhones[i].PinDown();
        }
      }
      // Puts back the header back action that was saved when this phone was selected.
      SceneManager.HeaderPanel.BackAction = prevBackAction;
      prevBackAction = null;
    }
    else
    {
      lastSelectedPhone = no;

      // Phones 0–2 check the monster inventory and phone 3 checks the gem inventory. If the
      // inventory is full the method returns without selecting, and the callback can jump to the
      // inventory or gem scene.
      if (no < (phoneCount - 1))
      {
        if (InventoryData.CheckMonsterInventoryFull(() =>
        {
          SceneManager.GoToScene("inventory");
        }))
        {
          return;
        }
      }
      else
      {
        if (InventoryData.CheckGemInventoryFull(false, () =>
        {
          SceneManager.GoToScene("gem");
        }))
        {
          return;
        }
      }
      switch (no)
      {
        case 0:
          cheapGachaPopup.Show();
          transform.FindChild("Character").gameObject.SetActive(true);
          break;
        case 1:
          nepGachaPopup.SetProducts(gatcharProduct.betterGatchars);
          nepGachaPopup.Show();
          transform.FindChild("Character").gameObject.SetActive(true);
          break;
        case 2:
          nepGachaPopup.SetProducts(gatcharProduct.bestGatchars);
          nepGachaPopup.Show();
          transform.FindChild("Character").gameObject.SetActive(true);
          break;
        case 3:
          SetGemGachaPanel();
          gemGachaPopup.Show();
          transform.FindChild("Character").gameObject.SetActive(false);
          break;
        default:
          // Any index outside 0–3 throws.
          throw new Exception("?");
      }

      for (int i = 0; i < phoneCount; i++)
      {
        if (i == no)
        {
          objectPhones[i].SelectPhone();
        }
        else
        {
          objectPhones[i].PinUp();
        }
      }

      // Saves the current back action so that pressing back now calls DeselectPhone, which
      // restores it.
      prevBackAction = SceneManager.HeaderPanel.BackAction;
      SceneManager.HeaderPanel.BackAction = DeselectPhone;
    }
  }

  /// <summary>
  /// Closes the first selected phone by toggling it through OnClickPhone, which also restores the
  /// header back action.
  /// </summary>
  public void DeselectPhone() {
    lastSelectedPhone = -1;
    for (int i = 0; i < phoneCount; i++) {
      if (objectPhones[i].Selected) {
        OnClickPhone(i);
        break;
      }
    }
  }

  /// <summary>
  /// Forwards with confirmed false, so every click first goes through ConfirmGacha.
  /// </summary>
  public void OnClickGacha(object obj)
  {
    PerformClickGacha(obj);
  }

  /// <summary>
  /// obj is a Product for premium draws, a GemPurchaseForm for the gem machine, or a boxed int
  /// count for the cheap machine. Each affordable draw is confirmed in a popup before it is made.
  /// </summary>
  public void ConfirmGacha(object obj)
  {
    Player player = SessionUtil.FindPlayer();

    if (obj is Product) // Need Confirm
    {
      Product product = obj as Product;

      // A gacha-point shortfall shows a message, and a NEP or TUNE shortfall opens the charge
      // popup. Other money types skip the check and go straight to confirmation.
      if (product.priceMoneyType == MoneyType.GATCHAR_POINT && !player.HasMoney(product.priceMoneyType, product.price))
      {
        SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NOT_ENOUGH_GACHA");
        return;
      }
      else if (product.priceMoneyType == MoneyType.NEP && !player.HasMoney(product.priceMoneyType, product.price))
      {
        SceneManager.PopupChargeMoney(product.priceMoneyType);
        return;
      }
      else if (product.priceMoneyType == MoneyType.TUNE && !player.HasMoney(product.priceMoneyType, product.price))
      {
        SceneManager.PopupChargeMoney(product.priceMoneyType);
        return;
      }

      Debug.Log(Localization.Localize("CONFIRM_GACHA"));
      // The format arguments are the product name (0) and its price (1). OK calls
      // PerformClickGacha with confirmed set to true.
      SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, string.Format(Localization.Localize("CONFIRM_GACHA"), product.name, product.price), () =>
      {
        PerformClickGacha(obj, true);
      });

    }
    else if (obj is GemPurchaseForm)
    {
      GemPurchaseForm form = (GemPurchaseForm)obj;
      // Only the NEP price of a single product is checked. For other money types the prompt shows
      // amount × price, for example 10 × 5 = 50.
      if (form.product.priceMoneyType == MoneyType.NEP && !player.HasMoney(form.product.priceMoneyType, form.product.price))
      {
        SceneManager.PopupChargeMoney(form.product.priceMoneyType);
        return;
      }
      else if (form.product.priceMoneyType == MoneyType.NEP)
      {
        SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, string.Format(Localization.Localize("CONFIRM_GACHA"), form.product.name, form.product.price), () =>
        {
          PerformClickGacha(obj, true);
        });
      }
      else
      {
        SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, string.Format(Localization.Localize("CONFIRM_CHEAP_GACHA"), form.amount * form.product.price), () =>
          {
            PerformClickGacha(obj, true);
          });
      }
    }
    else
    {
      // Unboxing throws if obj is not a boxed int. For example, 3 draws at a normal price of 100
      // shows 300.
      int amount = (int)obj;
      SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, string.Format(Localization.Localize("CONFIRM_CHEAP_GACHA"), amount * gatcharProduct.normalGatchars.price), () =>
      {
        PerformClickGacha(obj, true);
      });
      return;
    }
  }

  public void PerformClickGacha(object obj, bool confirmed = false)
  {
    if (!confirmed)
    {
      ConfirmGacha(obj);
      return;
    }

    // Locks the screen for the draw: hides the popups, removes the back button, restores the saved
    // back action, disables every phone and pauses the header.
    HideObjects();
    HeaderOptions.BackButton = CommonHeader.HeaderOptions.BackButtonType.NONE;
    SceneManager.HeaderPanel.BackAction = prevBackAction;
    prevBackAction = null;
    SceneManager.HeaderPanel.Options = HeaderOptions;
    for (int i = 0; i < phoneCount; i++)
    {
      objectPhones[i].Disable();
    }

    SceneManager.HeaderPanel.PauseAnimation(true);
    SceneManager.HeaderPanel.EnablePopup(false);

    // Decrease player money
    if (obj is Product)
    {
      Player player = SessionUtil.FindPlayer();

      Product product = obj as Product;
      // A Product is charged its price once, passed as a negative value. Only the NEP header panel
      // is refreshed.
      player.TakTakMoney(product.priceMoneyType, -product.price);
      switch (product.priceMoneyType)
      {
        case MoneyType.NEP:
          SceneManager.HeaderPanel.NepPanel.SetValue(player.nep);
          break;
      }
      SceneManager.HeaderPanel.AnimateLastChange(1.0f);
    }
    else if (obj is GemPurchaseForm)
    {
      Player player = SessionUtil.FindPlayer();
      GemPurchaseForm form = (GemPurchaseForm)obj;

      // A gacha-point form is charged price × amount, for example 5 × 10 = 50. A NEP form is
      // charged its price once. Other money types are not charged here.
      switch (form.product.priceMoneyType)
      {
        case MoneyType.GATCHAR_POINT:
          player.TakTakMoney(form.product.priceMoneyType, -form.product.price * form.amount);
          SceneManager.HeaderPanel.GachaPanel.SetValue(player.gatcharPoint, player.maxGatcharPoint);
          break;
        case MoneyType.NEP:
          player.TakTakMoney(form.product.priceMoneyType, -form.product.price);
          SceneManager.HeaderPanel.NepPanel.SetValue(player.nep);
          break;
      }
      SceneManager.HeaderPanel.AnimateLastChange(1.0f);
    }
    else
    {
      Player player = SessionUtil.FindPlayer();
      // Charges the normal price times the draw count, for example 100 × 3 passes -300.
      player.TakTakMoney(gatcharProduct.normalGatchars.priceMoneyType, -gatcharProduct.normalGatchars.price * (int)obj);

      switch (gatcharProduct.normalGatchars.priceMoneyType)
      {
        case MoneyType.GATCHAR_POINT:
          SceneManager.HeaderPanel.GachaPanel.SetValue(player.gatcharPoint, player.maxGatcharPoint);
          break;
      }
      SceneManager.HeaderPanel.AnimateLastChange(1.0f);
    }

    StartCoroutine(PlayGacha(obj));
  }

  private IEnumerator PlayGacha(object obj)
  {
    bool isPurchaseGem = false;
    if (obj is GemPurchaseForm)
    {
      isPurchaseGem = true;
    }

    socialFeedPlaceHolder.SetActive(false);
    gachaResultList = null;

    isPlayingCutScene = true;
    isDoneRequest = false;

    SceneManager.AchievementPopup.Pause();
    // The request runs as its own coroutine. This method waits on isDoneRequest, while the cut
    // scene later waits on isPlayingCutScene.
    StartCoroutine(ApiRequest(obj));

    while (!isDoneRequest)
      yield return null;

    SceneManager.HeaderPanel.PauseAnimation(false);

    // A null or empty result deselects the phone, restores the header and back button, and resets
    // the scene without playing anything.
    if (gachaResultList == null || gachaResultList.Count <= 0)
    {
      foreach (ObjectPhone phone in objectPhones)
      {
        if (phone.Selected)
        {
          phone.DeselectPhone();
        }
      }
      transform.FindChild("SkipButton").gameObject.SetActive(false);
      SceneManager.AchievementPopup.Unpause();
      SceneManager.HeaderPanel.EnablePopup(true);
      HeaderOptions.BackButton = CommonHeader.HeaderOptions.BackButtonType.BACK;
      SceneManager.HeaderPanel.Options = HeaderOptions;
      prevBackAction = SceneManager.HeaderPanel.BackAction;
      ResetScene();

      yield break;
    }

    // Non-gem draws play the cut scene. Gem draws centre phone 3, wait 0.5 s, then run the vending
    // machine for the result count. Both clear isPlayingCutScene when they finish.
    if (!isPurchaseGem)
    {
      StartCoroutine(PlayCutScene());
    }
    else
    {
      objectPhones[3].MoveCenter();
      yield return new WaitForSeconds(0.5f);
      StartCoroutine(PlayVendingMachine(gachaResultList.Count));
    }
    while (isPlayingCutScene)
      yield return null;

    if (!isPurchaseGem)
    {
      cutScenePlayer.Done();
    }
    foreach (ObjectPhone phone in objectPhones)
    {
      if (phone.Selected)
      {
        phone.Sweep();
      }
    }

    // The egg drop only plays for non-gem draws that were not skipped.
    if (!isPurchaseGem && !isSkipped)
    {
      yield return StartCoroutine(eggDrop.Show(gachaResultList.Count));
    }

    yield return StartCoroutine(resultScene.FadeOut());

    if (!isPurchaseGem) 
    {
      eggDrop.Reset();
    }
    else
    {
      vendingMachine.Reset();
    }

    // Buy-again resets the scene, reopens the last phone so its popup and back action are in
    // place, then asks for confirmation again. A null product does nothing.
    resultScene.OnBuyAgainProduct = (o) => {
      if (o != null)
      {
        ResetScene();
        switch (lastSelectedPhone)
        {
          case 0:
            OnClickPhone1();
            break;
          case 1:
            OnClickPhone2();
            break;
          case 2:
            OnClickPhone3();
            break;
          case 3:
            OnClickPhone4();
            break;

        }
        ConfirmGacha(o);
      }
    };

    yield return StartCoroutine(resultScene.Show(gachaResultList, isSkipped, obj));
    transform.FindChild("SkipButton").gameObject.SetActive(false);

    SceneManager.AchievementPopup.Unpause();
    SceneManager.HeaderPanel.EnablePopup(true);

    HeaderOptions.BackButton = CommonHeader.HeaderOptions.BackButtonType.BACK;
    SceneManager.HeaderPanel.Options = HeaderOptions;
    // Back now runs ResetScene, which puts this saved action back.
    prevBackAction = SceneManager.HeaderPanel.BackAction;
    SceneManager.HeaderPanel.BackAction = ResetScene;
  }

  /// <summary>
  /// Returns every animation and phone to its idle state, and clears isSkipped for the next draw.
  /// </summary>
  private void ResetScene()
  {
    SceneManager.HeaderPanel.BackAction = prevBackAction;
    prevBackAction = null;
    eggDrop.Reset();
    resultScene.Reset();
    cutScenePlayer.Reset();
    objectPhones.ForEach((obj) =>
    {
      obj.Reset();
    });

    vendingMachine.Reset();

    socialFeedPlaceHolder.SetActive(true);
    isSkipped = false;
  }

  private IEnumerator PlayCutScene()
  {
    yield return StartCoroutine(cutScenePlayer.Play());
    isPlayingCutScene = false;
  }

  private IEnumerator PlayVendingMachine(int count)
  {
    yield return StartCoroutine(vendingMachine.Play(count));
    isPlayingCutScene = false;
  }

  private void ResetVendingMachine()
  {
    vendingMachine.Reset();
  }

  /// <summary>
  /// Picks the endpoint by the runtime type of obj. A Product with shopType "GEM_GATCHAR" uses the
  /// premium gem draw, and other Products use the premium draw. An int makes that many normal
  /// draws, and a GemPurchaseForm uses its product and amount. Anything else throws.
  /// </summary>
  private IEnumerator ApiRequest(object obj)
  {
    gachaResultList = null;

    if (obj is Product)
    {
      Product product = obj as Product;
      if (product.shopType == "GEM_GATCHAR") {
        yield return StartCoroutine(ApiRequestFactory.DoPremiumGemGacha(product.productNum).Send<List<GatcharResult>>((r) =>
        {
          gachaResultList = r;
        }));
      } else {
        yield return StartCoroutine(ApiRequestFactory.DoPremiumGacha(product.productNum).Send<List<GatcharResult>>((r) =>
        {
          gachaResultList = r;
        }));
      }
    }
    else if (obj is int)
    {
      yield return StartCoroutine(ApiRequestFactory.DoNormalGacha(gatcharProduct.normalGatchars.productNum, (int)obj).Send<List<GatcharResult>>((r) =>
      {
        gachaResultList = r;
      }));
    }
    else if (obj is GemPurchaseForm)
    {
      GemPurchaseForm form = obj as GemPurchaseForm;

      yield return StartCoroutine(ApiRequestFactory.DoNormalGemGacha(form.product.productNum, form.amount).Send<List<GatcharResult>>((r) =>
      {
        gachaResultList = r;
      }));
    }
    else
    {
      throw new Exception("?");
    }

    // Signals PlayGacha. The skip button becomes active, which OnBackButtonPressed reads as a draw
    // in progress.
    isDoneRequest = true;
    transform.FindChild("SkipButton").gameObject.SetActive(true);
    yield break;
  }

  /// <summary>
  /// Ends the cut-scene wait only after the request is done, so PlayGacha never continues without a
  /// result list. isSkipped suppresses the egg drop and is passed to the result scene.
  /// </summary>
  public void SkipCutScene()
  {
    if (isDoneRequest)
    {
      isPlayingCutScene = false;
    }

    eggDrop.SendMessage("SkipCutScene", SendMessageOptions.DontRequireReceiver);
    resultScene.SendMessage("SkipCutScene", SendMessageOptions.DontRequireReceiver);

    isSkipped = true;
  }

  /// <summary>
  /// Hides all three purchase popups and the character.
  /// </summary>
  private void HideObjects()
  {
    cheapGachaPopup.Hide();
    nepGachaPopup.Hide();
    gemGachaPopup.Hide();

    transform.FindChild("Character").gameObject.SetActive(false);
  }
  /// <summary>
  /// Back does nothing during the tutorial. While the skip button is visible it skips the animation
  /// instead of leaving the panel.
  /// </summary>
  public override void OnBackButtonPressed()
  {
    if (!enableExit) {
      return;
    }
    if (transform.FindChild("SkipButton").gameObject.activeSelf)
      SkipCutScene();
    else
      base.OnBackButtonPressed();
  }
}
