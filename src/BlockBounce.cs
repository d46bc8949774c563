/*
 * Plays a looping squash-and-bounce on a set of tile objects through iTween, with one coroutine
 * per tile, until BlockMatrix.Instance.isdes turns true. Start stores this component in the static
 * Instance so other scripts can reach it. Each Bounce call first stops every bounce that is still
 * running, so only the newest set of tiles keeps moving.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlockBounce : MonoBehaviour {
	
	public static BlockBounce Instance;
	
	private void Start(){
		Instance = this;
	}
	
	public void Bounce(List<GameObject> tiles){
		StopAllCoroutines();
		foreach(var tile in tiles){
			StartCoroutine(BounceCoroutine(tile));
		}
	}
	
	/// <summary>
	/// Each pass reads the tile's local y, then tweens it down 7, up 7, down 3 and up 3, so it ends
	/// where it started, with matching squash and stretch scales. The waits add up to 0.08 + 0.18 +
	/// 0.08 + 0.7 = 1.04 seconds per pass. A destroyed tile compares equal to null under Unity's
	/// overloaded ==, so the null checks end the loop once a tile is gone.
	/// </summary>
	private IEnumerator BounceCoroutine(GameObject fruits){
		if(BlockMatrix.Instance.isdes || fruits == null)
			yield break;
		while(!BlockMatrix.Instance.isdes){
			if(fruits == null)
				yield break;
			float range = fruits.transform.localPosition.y;
			range = range - 7f;
			iTween.MoveTo(fruits.gameObject,iTween.Hash("y",range,
            "time",0.2f,
            "easetype",iTween.EaseType.linear,"islocal",true));
			iTween.ScaleTo(fruits.gameObject,iTween.Hash("x",1.07f,"y",0.82f,"time",0.2f,"easetype",iTween.EaseType.linear));
			yield return new WaitForSeconds(0.08f);
			range = range + 7f;
			iTween.MoveTo(fruits.gameObject,iTween.Hash("y",range,
            "time",0.2f,
            "easetype",iTween.EaseType.linear,"islocal",true));
			iTween.ScaleTo(fruits.gameObject,iTween.Hash("x",0.9f,"y",1.08f,"time",0.40f,"easetype",iTween.EaseType.linear));
			yield return new WaitForSeconds(0.18f);
			range = range - 3f;
			iTween.MoveTo(fruits.gameObject,iTween.Hash("y",range,
            "time",0.2f,
            "easetype",iTween.EaseType.linear,"islocal",true));
			iTween.ScaleTo(fruits.gameObject,iTween.Hash("x",1.07f,"y",0.92f,"time",0.20f,"easetype",iTween.EaseType.linear));
			yield return new WaitForSeconds(0.08f);
			range = range + 3f;
			iTween.MoveTo(fruits.gameObject,iTween.Hash("y",range,
            "time",0.4f,
            "easetype",iTween.EaseType.linear,"islocal",true));
			iTween.ScaleTo(fruits.gameObject,iTween.Hash("x",1f,"y",1f,"time",0.40f,"easetype",iTween.EaseType.linear));
			yield return new WaitForSeconds(0.7f);
		}
	}
	
}
