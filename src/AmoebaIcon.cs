/*
 * Shows from one to four amoeba icons in fixed layouts, tinted by combat phase. SetIcon first
 * hides every sprite through ResetIcon, recolors the whole list red on ATTACK_MONSTER or blue on
 * DEFENCE (other phases keep their current sprite), then positions, scales and enables the first
 * count sprites.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenrilin.Model;

public class AmoebaIcon : MonoBehaviour {
	/// <summary>
	/// Must hold at least as many sprites as the largest count passed to SetIcon (up to four), or
	/// the indexing in SetIcon throws.
	/// </summary>
	public List<UISprite> icons;

	public void SetIcon(int count, Phase phase) {
	
		ResetIcon();

		if(phase == Phase.ATTACK_MONSTER) {
			foreach(UISprite icon in icons) {
				icon.spriteName = "icon_amoeba_red";
			}
		}
		else if(phase == Phase.DEFENCE) {
			foreach(UISprite icon in icons) {
				icon.spriteName = "icon_amoeba_blue";
			}
		}
		
		// Counts outside 1 to 4, including zero, match no case and leave every icon hidden. One or
		// two icons use scale 48; three form a triangle and four a diamond at scale 42, with
		// offsets of 20 or 30 from the center.
		switch (count) {
		case 1: 
			icons[0].transform.localScale = new Vector3(48, 48);
			icons[0].transform.localPosition = new Vector3(0, 0, 0);
			icons[0].gameObject.SetActive(true);
			break;
		case 2:
			icons[0].transform.localScale = new Vector3(48, 48);
			icons[0].transform.localPosition = new Vector3(0, 20, 0);
			icons[0].gameObject.SetActive(true);
			icons[1].transform.localScale = new Vector3(48, 48);
			icons[1].transform.localPosition = new Vector3(0, -20, 0);
			icons[1].gameObject.SetActive(true);
			break;
		case 3:
			icons[0].transform.localScale = new Vector3(42, 42);
			icons[0].transform.localPosition = new Vector3(0, 20, 0);
			icons[0].gameObject.SetActive(true);
			icons[1].transform.localScale = new Vector3(42, 42);
			icons[1].transform.localPosition = new Vector3(-20, -15, 0);
			icons[1].gameObject.SetActive(true);
			icons[2].transform.localScale = new Vector3(42, 42);
			icons[2].transform.localPosition = new Vector3(20, -15, 0);
			icons[2].gameObject.SetActive(true);
			break;
		case 4:
			icons[0].transform.localScale = new Vector3(42, 42);
			icons[0].transform.localPosition = new Vector3(0, 30, 0);
			icons[0].gameObject.SetActive(true);
			icons[1].transform.localScale = new Vector3(42, 42);
			icons[1].transform.localPosition = new Vector3(30, 0, 0);
			icons[1].gameObject.SetActive(true);
			icons[2].transform.localScale = new Vector3(42, 42);
			icons[2].transform.localPosition = new Vector3(0, -30, 0);
			icons[2].gameObject.SetActive(true);
			icons[3].transform.localScale = new Vector3(42, 42);
			icons[3].transform.localPosition = new Vector3(-30, 0, 0);
			icons[3].gameObject.SetActive(true);
			break;
		}
	}

	public void ResetIcon() {
		foreach(UISprite icon in icons) {
			icon.gameObject.SetActive(false);
		}
	}
}
