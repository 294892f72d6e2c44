/*
 * Runs the friend page. It shows the player's friend code and icon and adds one row per friend in
 * the social profile. It takes friend codes typed into the input controller. When a friend is
 * added, it reports the new total, adds the new rows, picks a reward and shows it in a popup, then
 * updates the total and next-reward labels. frdDict holds the friends that already have rows, and
 * its count is the friend total used for every reward rule. addFrdGifts is a working list of
 * social gifts that shrinks as MinFrd thresholds are passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Manager;
using System;

public class FriendPagePanel : MonoBehaviour {

    [SerializeField]
    private GameObject backButton;

    [SerializeField]
    private GameObject giftFriend;
    [SerializeField]
    private UILabel playerFrdCode;

    [SerializeField]
    private UISprite playerIcon;

    /// <summary>
    /// Indexed by profile picture IDs and friend values, so those must lie between 0 and 2.
    /// </summary>
    private string[] KEY_IMAGE_HERO = new string[3] { "icon_garfield", "icon_odie", "icon_nermal" };

    [SerializeField]
    private UILabel frdTotal;
    [SerializeField]
    private UILabel nextFrdTotal;

    [SerializeField]
    private InputController inputController;

    [SerializeField]
    private UITable frdList;

    private Localization loc;

    private SocialProfile socialProfile;
    /// <summary>
    /// Copy of the social gift definitions; ProcessAddFriendReward drops entries whose MinFrd has
    /// already been passed.
    /// </summary>
    private List<Definition> addFrdGifts;

    /// <summary>
    /// Maps each friend code that already has a row to its icon index; its Count is the friend
    /// total.
    /// </summary>
    Dictionary<string, int> frdDict;


    public void Start()
    {
        inputController.onSubmit += FinishInputFDCode;
        socialProfile = Manager.UserProfileManager.SocialProfile;
        addFrdGifts = GiftConfig.SocialGift.ArrayToList() ;
        frdDict = new Dictionary<string, int>();

        // RefreshFriendList does not use loc, but RefreshTotalFriendDetail does, so the latter
        // must stay after loc is assigned.
        RefreshFriendList();

        loc = Localization.instance;

        playerFrdCode.text = socialProfile.FriendCode;
        playerIcon.spriteName = KEY_IMAGE_HERO[socialProfile.GetProfilePicID(socialProfile.FriendCode)];

        RefreshTotalFriendDetail();
    }

    /// <summary>
    /// The handler is added on every enable and removed again on disable.
    /// </summary>
    void OnEnable()
    {
        // If the back button has no dispatcher, no handler is attached and the button does nothing
        // here.
        UIButtonEventDispatcher btnDispatcher = backButton.GetComponent<UIButtonEventDispatcher>();
        if (btnDispatcher != null)
        {
            btnDispatcher.ClickHandler += HandleBackButtonClick;
        }
    }

    void OnDisable()
    {
        UIButtonEventDispatcher btnDispatcher = backButton.GetComponent<UIButtonEventDispatcher>();
        if (btnDispatcher != null)
        {
            btnDispatcher.ClickHandler -= HandleBackButtonClick;
        }
    }

    public void HandleBackButtonClick(object sender)
    {
        Manager.SceneManager.OnClickBack();
    }

    private void Update()
    {

        // Escape, which Unity also raises for the Android back button, closes the top popup first
        // and leaves the page only when no popup is showing.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            PopupManager popupManager = ControllerLocator.PopupManagerController;
            if (popupManager.IsShowing)
            {
                popupManager.HideLastPopup();
            }
            else
            {
                Manager.SceneManager.OnClickBack();
            }
        }
    }

	private void RefreshTotalFriendDetail()
    {
        frdTotal.text = string.Format(loc.Get("txt_TotalFriends"), frdDict.Count);

        // FindNextMinFriends returns 0 when no MinFrd threshold lies ahead, and in that case the
        // hint label is hidden.
        int minFrdCount = FindNextMinFriends();

        if (minFrdCount == 0)
        {
            nextFrdTotal.enabled = false;
        }
        else
        {
            nextFrdTotal.enabled = true;
            nextFrdTotal.text = string.Format(loc.Get("txt_AddFrdToReward"), minFrdCount);
        }
    }

	private void RefreshFriendList()
    {
        // Only codes not yet in frdDict get a row, so a second call adds just the newly added
        // friends.
        foreach (KeyValuePair<String, int> frd in socialProfile.ProfileFriends)
        {
            if (!frdDict.ContainsKey(frd.Key))
            {
                frdDict.Add(frd.Key, frd.Value);

                GameObject obj = (GameObject)Instantiate(giftFriend);

                // Rows are parented under the table with unit scale and zero position; the single
                // Reposition call after the loop lays them out.
                obj.transform.parent = frdList.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
                
                // The first child label shows the code, and the child sprite named Icon gets the
                // hero icon for the friend's value.
                UILabel frdCode = obj.GetComponentInChildren<UILabel>();
                frdCode.text = frd.Key;

                UISprite[] sprites = obj.GetAllComponentsInChildren<UISprite>();
                for (int j = 0; j < sprites.Length; j++)
                {
                    if (sprites[j].name == "Icon")
                    {
                        sprites[j].spriteName = KEY_IMAGE_HERO[frd.Value];
                    }
                }
            }
        }

        frdList.Reposition();
    }
	
	public void FinishInputFDCode(string inputID)
    {
        // When AddNewFriend returns false, the profile is left unchanged and only the failure
        // popup appears.
        if (socialProfile.AddNewFriend(inputID))
        {
            Hashtable table = new Hashtable();
            table.Add("Friend Total", socialProfile.ProfileFriends.Count);
            M3Wrapper.Report("Add Friend", table);

            // The list is refreshed first so that frdDict.Count already includes the new friend
            // when the reward and the totals are worked out.
            RefreshFriendList();
            ProcessAddFriendReward();
            RefreshTotalFriendDetail();
        }
        else
        {
            ShowAddFrdFailPopup();
        }
	}

    /// <summary>
    /// Finds the smallest MinFrd still above the friend count, using -1 as "none found yet". With
    /// thresholds 5 and 10 and 3 friends, the remainders are 2 and 7, so 5 is returned. With 10 or
    /// more friends, no remainder is positive and 0 is returned.
    /// </summary>
    public int FindNextMinFriends()
    {
        int remaining = -1;
        int nextMinFrd = 0;

        foreach (Definition frdGift in addFrdGifts)
        {
            if (frdGift.AttributeMap.ContainsKey("MinFrd"))
            {
                int specifiedFriend = int.Parse(frdGift.GetAttributeValue("MinFrd"));

                int remain = specifiedFriend - frdDict.Count;

                if (remain > 0)
                {
                    if (remain < remaining || remaining == -1)
                    {
                        remaining = remain;
                        nextMinFrd = specifiedFriend;
                    }
                }
            }
        }
        return nextMinFrd;
    }

    /// <summary>
    /// Starts from the default gift. An Every gift wins when the friend count is a multiple of its
    /// value, and a MinFrd gift wins when the count equals its value. A later match in the list
    /// overwrites an earlier one: with Every 3 listed before MinFrd 6 and a count of 6, the MinFrd
    /// gift is chosen.
    /// </summary>
    public void ProcessAddFriendReward()
    {
        Definition giftKey = GiftConfig.DefaultAddFrdGift;

        // Removals go to this copy, so the list being looped over is not changed during the loop.
        List<Definition> addFrdGiftArray = new List<Definition>(addFrdGifts);

        for (int i = 0; i < addFrdGifts.Count; i++)
        {
            Definition frdGift = addFrdGifts[i];

            if (frdGift.AttributeMap.ContainsKey("Every"))
            {
                int specifiedFriend = int.Parse(frdGift.GetAttributeValue("Every"));

                if (frdDict.Count % specifiedFriend == 0)
                {
                    giftKey = frdGift;
                }
            }

            if (frdGift.AttributeMap.ContainsKey("MinFrd"))
            {
                int specifiedFriend = int.Parse(frdGift.GetAttributeValue("MinFrd"));

                if (frdDict.Count == specifiedFriend)
                {
                    giftKey = frdGift;
                }
                else if (frdDict.Count > specifiedFriend)
                {
                    addFrdGiftArray.Remove(frdGift);
                }
            }
        }

        // From now on, gifts whose MinFrd was passed are skipped both here and by
        // FindNextMinFriends.
        addFrdGifts = addFrdGiftArray;

        Hashtable table = new Hashtable();
        table.Add("Reward", giftKey.Key);
        M3Wrapper.Report("Complete Add Friend Reward", table);


        ShowRewardPopup(giftKey.Key);

    }

    /// <summary>
    /// Builds a reward string of "icon,amount;" entries for EP, cookies, gems and each item. It
    /// then delivers the gift and shows the reward popup.
    /// </summary>
    public void ShowRewardPopup(string giftKey)
    {
		
        Definition gift = GiftConfig.GetDefinitionByInternalKey(giftKey);

        string reward = string.Empty;

        int apExtra = 0;

        if (gift.AttributeMap.ContainsKey("EP"))
        {
            int ep = int.Parse((string)gift.AttributeMap["EP"]);

            EPProfile epProfile = Manager.EnergyControl.GetEPProfile(Manager.UserProfileManager.GetSelectedProfile().HeroKey);

            // EP over capacity is turned into cookies at 20 each. With energy 45, capacity 50 and
            // EP 10, the overflow is 5, so apExtra is 100 and the shown EP is 5.
            if (epProfile.Energy + Mathf.Abs(ep) > epProfile.EnergyCapacity)
            {
                int apFilled = ((int)epProfile.Energy + Mathf.Abs(ep)) - epProfile.EnergyCapacity;

                apExtra = apFilled * 20;

                ep = Mathf.Abs(ep) - apFilled;
            }

            reward += "icon_ep_82";
            reward += "," + ep + ";";
        }

        if (gift.AttributeMap.ContainsKey("Cookies"))
        {
            reward += "cookie_big";

            // apExtra is added only when the gift has a Cookies attribute; otherwise the overflow
            // does not appear in the string.
            int cookies = int.Parse((string)gift.AttributeMap["Cookies"]) + apExtra;

            reward += "," + cookies + ";";
        }

        if (gift.AttributeMap.ContainsKey("Gems"))
        {
            reward += "icon_gems";
            reward += "," + (string)gift.AttributeMap["Gems"]+ ";";
        }

        // The gift must have an ItemGift child. Each of its keys is an item's internal key, and
        // each value is the count shown.
        Definition itemGift = (Definition)gift.ChildObjectMap["ItemGift"];

        foreach (string key in itemGift.AttributeMap.Keys)
        {
            Definition itemDef = ItemConfig.GetDefinitionByInternalKey(key);
            reward += itemDef.GetAttributeValue("icon");
            reward += "," + (string)itemGift.AttributeMap[key] + ";";
        }  
		
        // The EP trimming and the cookie extra change only the display string; the unchanged gift
        // definition is what gets delivered.
        Manager.DailyRewardManager.DeliveryAward(gift);

        Hashtable obj = new Hashtable();
        obj.Add("PopupIcon", "icon_caution");
        obj.Add("Title", loc.Get("txt_IAPSuccessTitle"));
        obj.Add("Message", loc.Get("txt_AddFrdMsg"));
        obj.Add("BottomMessage", loc.Get("txt_AddFrdMsg2"));
        obj.Add("OKButtonLabel", loc.Get("txt_OK"));
        obj.Add("OKButtonPosition", "245,0");
        obj.Add("CloseButtonVisible", "false");
        obj.Add("CancelButtonVisible", "false");
        obj.Add("RewardedItem", reward);


        // The popup type is passed as the enum's numeric value in text form, and
        // DailyRewardManager supplies the handler.
        string msgKey = ((int)PopupHandleKey.ReceiveReward).ToString();
        Definition msgDef = new Definition(msgKey);
        msgDef.AttributeMap = obj;
        PopupManager popupManager = ControllerLocator.PopupManagerController;
        popupManager.ShowPopup(Manager.DailyRewardManager.RewardPopupHandler, msgDef);
		
    }

    /// <summary>
    /// Shows a plain message popup with no handler for a friend code that could not be added.
    /// </summary>
    public void ShowAddFrdFailPopup()
    {

        Hashtable obj = new Hashtable();
        obj.Add("Title", loc.Get("txt_IAPFailedTitle"));
        obj.Add("Message", loc.Get("txt_AddFrdFailMsg"));
        obj.Add("OKButtonLabel", loc.Get("txt_OK"));
        obj.Add("OKButtonPosition", "245,0");
        obj.Add("CloseButtonVisible", "false");
        obj.Add("CancelButtonVisible", "false");

        string msgKey = ((int)PopupHandleKey.Message).ToString();
        Definition msgDef = new Definition(msgKey);

        msgDef.AttributeMap = obj;
        PopupManager popupManager = ControllerLocator.PopupManagerController;
        popupManager.ShowPopup(null, msgDef);
    }

}
