/*
 * Polls the server for feed entries and shows them one at a time in a scrolling grid. Start
 * chooses main or other-scene mode and, unless the tutorial is unfinished, schedules FetchFeed
 * after one second. Each FetchFeed run reschedules itself, sends a request every fetchCounter-th
 * tick while none is pending, and shows one queued entry. Fetched entries above the highest key
 * already shown or queued are added in ascending key order, and the highest shown key is kept in
 * PlayerPrefs. In the main scene items stay and respond to input. Elsewhere colliders are removed
 * and items are destroyed once they fade out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class SocialFeed : MonoBehaviour
{
	public UIDraggablePanel dragPanel;
	
	public GameObject grid;
	public GameObject socialFeedItemPrefab;
	public AudioClip feedSound;
	
	private SceneType sceneType;
	
	private Queue<Feeds> feedQueue;
	
	private const float feedStartTime = 1.0f;
	
	private float feedRepeatTime = 3f;
	/// <summary>
	/// Number of ticks between requests: 4 in the main scene and 15 elsewhere.
	/// </summary>
	private int fetchCounter = 4;
	
	private List<SocialFeedItem> items;
	
	private int lastFeedKey = 0;
	private string prefKey = "FEED";
	
	private int mFetchCounting = 0;
	/// <summary>
	/// True while a request is pending. The success and error handlers both clear it.
	/// </summary>
	private bool mFetching = false;
	
	void Awake()
	{
		feedQueue = new Queue<Feeds>();
		items = new List<SocialFeedItem>();
		
		gameObject.SetActive(true);
	}

	private IEnumerator Start ()
	{
		gameObject.SetActive(true);
		
		// Waits until the object is active in the hierarchy before reading the scene.
		while (!gameObject.activeInHierarchy)
		{
			yield return null;
		}
		
		switch (Application.loadedLevelName)
		{
			case Constant.Scene.Main:
					sceneType = SceneType.MAIN;
					break;
			default:
				sceneType = SceneType.ALL;
				break;
		}
		
		
		if (sceneType != SceneType.MAIN)
		{
			ClearBoxColliders();
			fetchCounter = 15;
			
		}
		
		Player player = SessionUtil.FindPlayer();
		
		// While the tutorial is unfinished, the feed never starts.
		if (player != null && player.tutorialStatus != TutorialStatus.COMPLETE)
		{
		}
		else
		{
			StartInvoke();
		}
	}
	
	void ClearBoxColliders()
	{
		BoxCollider[] list = GetComponentsInChildren<BoxCollider>(true);
		
		for (int i=0; i<list.Length; i++)
		{
			Destroy(list[i]);
			list[i] = null;
		}
	}
	
	private void StartInvoke()
	{
		Invoke("FetchFeed", feedStartTime);
	}
	
	private void RepeatInvoke()
	{
		Invoke("FetchFeed", feedRepeatTime);
	}
	
	private void StopInvoke()
	{
		CancelInvoke("FetchFeed");
	}


	/// <summary>
	/// The getter loads the saved key once, while the cached value is 0 or below. The setter only
	/// raises it: with 120 stored, setting 118 does nothing and setting 125 saves.
	/// </summary>
	private int LastFeedKey {
		get {
			if (lastFeedKey <= 0 && PlayerPrefs.HasKey(prefKey))
			{
				lastFeedKey = PlayerPrefs.GetInt(prefKey);
			}
			return lastFeedKey;
		}
		
		set {
			if (value > lastFeedKey)
			{
				lastFeedKey = value;
				PlayerPrefs.SetInt(prefKey, lastFeedKey);
				PlayerPrefs.Save();
			}
		}
	}


	private void FetchFeed()
	{
		
		// While inactive, the tick is rescheduled without fetching or displaying anything.
		if ( !gameObject.activeInHierarchy )
		{
			RepeatInvoke();
			return;
		}
		
		// The interval shrinks as the queue grows: 5 s when empty, 3.8 s with 6 queued, and 2 s
		// with 15 or more, because Mathf.Lerp clamps its t value.
		feedRepeatTime = Mathf.Lerp(5f, 2f, this.feedQueue.Count / 15f);
		RepeatInvoke();
		
		// While a request is pending, this tick neither counts nor displays.
		if(mFetching)
		{
			return;
		}
		
		// With fetchCounter 4, ticks 0, 4 and 8 send requests.
		if (mFetchCounting == 0 || mFetchCounting % fetchCounter == 0)
		{
			mFetching = true;
			StartCoroutine(doFetchFeed());
		}
		
		mFetchCounting++;
		
		DisplayFeed();
	}
	
	private void DisplayFeed()
	{
		if(!gameObject.activeInHierarchy)
		{
			return;
		}
		
		if (feedQueue.Count > 0)
		{
			// Caps the queue at 30 by dropping the oldest entries before one is taken.
			while(feedQueue.Count > 30)
			{
				feedQueue.Dequeue();
			}
			
				
			Feeds feed = feedQueue.Dequeue();
			
			if (feed != null)
			{
				feed.sceneType = sceneType;
				StartCoroutine(AddNewFeed(feed));
			}
		}
	}
	
	private void onDragStart()
	{
		if (this.sceneType != SceneType.MAIN)
		{
			return;
		}
		
		foreach (SocialFeedItem item in items)
		{
			item.FadeIn(true, 0.3f);
			
		}
	}
	
	private void onDragEnd()
	{
		if (this.sceneType != SceneType.MAIN)
		{
			return;
		}
		
		foreach (SocialFeedItem item in items)
		{
			item.SetFadeOutTimer();
			
		}
	}
	
	private IEnumerator AddNewFeed(Feeds feed) 
	{
		yield return null;
		
		// Trims the list to 15 before adding, so it holds at most 16 items.
		while (items.Count > 15)
		{
			SocialFeedItem s = items[0];
			Destroy(s.gameObject);
			items.RemoveAt(0);
		}
		
		MoveDownItems();
		
		SocialFeedItem item = AddFeedItem(feed);
	}
	
	private IEnumerator doFetchFeed()
	{
		yield return StartCoroutine(ApiRequestFactory.GetFeedList(this.sceneType).Send<List<Feeds>>(onLoadFeedComplete, onErrorApi));
	}
	
	private void onLoadFeedComplete(List<Feeds> result)
	{
		if (this.feedQueue != null)
		{
			// The cutoff starts at the highest shown key and is raised to the highest queued key,
			// so nothing is queued twice.
			int id = LastFeedKey;
			foreach (Feeds queued in feedQueue)
			{
				if (queued != null && queued.feedListNum > id) id = queued.feedListNum;
			}
			
			// Drops entries that have already been shown or are still queued, then sorts the rest
			// in ascending order so they are displayed oldest first.
			result.RemoveAll(f => {return f.feedListNum <= id;});
			
			result.Sort(delegate(Feeds a, Feeds b) {
				return a.feedListNum < b.feedListNum ? -1
					: a.feedListNum == b.feedListNum ? 0 : 1;
			});
			

			foreach (Feeds feed in result)
			{
				if (feed.feedListNum > id)
				{
					id = feed.feedListNum;
				}
				
				
				feedQueue.Enqueue(feed);
			}
		}
		
		mFetching = false;
		
		// result.Count here counts only the entries that passed the filter.
		Debug.LogWarning("Fetching feed complete: " + result.Count + " / " + feedQueue.Count);
		
		DisplayFeed();
		
	}
	
	private void MoveDownItems()
	{
		if (sceneType != SceneType.MAIN)
		{
			return;
		}
		
		// Resets the scroll before shifting the existing items down for the new one.
		dragPanel.ResetPosition();
		
		foreach (SocialFeedItem item in items)
		{
			item.MoveDown();
		}
	}
    
    private void OnClickFeedItem(Feeds feed)
    {
		if (sceneType != SceneType.MAIN)
		{
			return;
		}
		
        if (feed != null && feed.monsterNum > 0) {
            SceneManager.Instance.Popup(Constant.Popup.LoadingPopup).ShowProgress<Monster>(ApiRequestFactory.GetFeedMonsterInfo(feed.feedListNum), onLoadFeedMonster, onErrorApi);
        }
    }
	
	/// <summary>
	/// Outside the main scene, a faded item is unhooked and destroyed. In the main scene it stays
	/// in the list.
	/// </summary>
	private void OnFadeOutComplete(SocialFeedItem item)
	{
		if (sceneType != SceneType.MAIN)
		{
			item.OnDragStart -= onDragStart;
			item.OnDragStop -= onDragEnd;
			item.OnClickFeedItem -= OnClickFeedItem;
			item.OnFadeOutComplete -= OnFadeOutComplete;

			items.Remove(item);

			Destroy(item.gameObject);
			item = null;
		}
	}
    
    private void onLoadFeedMonster(Monster monster)
	{
        if (monster != null) {
            SceneManager.Instance.ShowPanel("MonsterInfoPanel", monster, new MonsterInfoPanel.Options());
        }
    }

	private SocialFeedItem AddFeedItem(Feeds feed)
	{
		SocialFeedItem item = NGUITools.AddChild(grid.gameObject, socialFeedItemPrefab).GetComponent<SocialFeedItem>();
		item.Initialize(feed, dragPanel);

		item.OnDragStart += onDragStart;
		item.OnDragStop += onDragEnd;
        item.OnClickFeedItem += OnClickFeedItem;
		item.OnFadeOutComplete += OnFadeOutComplete;
		
		// The key is saved when an item is displayed rather than when it is fetched, so queued
		// entries that were never shown can come back after a restart.
		LastFeedKey = feed.feedListNum; 
		items.Add(item);

		return item;
	}
    
    private bool onErrorApi(int code, string msg) {
        // Clearing the flag lets a later tick try again.
        mFetching = false;
		return false;
    }
}
