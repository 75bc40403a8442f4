/*
 * Watches the local x position of the dragged paper panel and, when it falls inside one of five
 * fixed bands, sets the result panel's focused paper index. paperCount is written by
 * ED_ResultPanel.ShowResult and limits which indices can be picked.
 */
using UnityEngine;

public class ED_ResultDragIndexCheck : MonoBehaviour {

	public ED_ResultPanel resultPanel;
	public int paperCount;
	
	void Start () {
	
	}

	void Update () {	
	
		// Bands sit roughly 550 apart. Between them the focus keeps its last value, and an index
		// is set only if that many papers exist and it differs from the current one.
		if(-50 < gameObject.transform.localPosition.x && gameObject.transform.localPosition.x < 50){
			if(paperCount > 0 && resultPanel.currentFocusPaperIndex != 0){
				resultPanel.currentFocusPaperIndex = 0;
			}
		}else if(-610 < gameObject.transform.localPosition.x && gameObject.transform.localPosition.x < -510){
			if(paperCount > 1 && resultPanel.currentFocusPaperIndex != 1){
				resultPanel.currentFocusPaperIndex = 1;
			}
		}else if(-1166 < gameObject.transform.localPosition.x && gameObject.transform.localPosition.x < -1066){
			if(paperCount > 2 && resultPanel.currentFocusPaperIndex != 2){
				resultPanel.currentFocusPaperIndex = 2;
			}
		}else if(-1716 < gameObject.transform.localPosition.x && gameObject.transform.localPosition.x < -1616){
			if(paperCount > 3 && resultPanel.currentFocusPaperIndex != 3){
				resultPanel.currentFocusPaperIndex = 3;
			}
		}else if(-2256 < gameObject.transform.localPosition.x && gameObject.transform.localPosition.x < -2166){
			if(paperCount > 4 && resultPanel.currentFocusPaperIndex != 4){
				resultPanel.currentFocusPaperIndex = 4;
			}
		}
	}
}
