/*
 * Writes renderQueue into the renderer's shared material every frame, in edit mode too. With
 * runOnlyOnce set, it disables itself after the first play-mode pass.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticleRenderQueue : MonoBehaviour {

	public bool runOnlyOnce = false;
	
	public int renderQueue = 4000;

	void Start () {
		Update();
	}
	
	void Update () {
		if(renderer != null && renderer.sharedMaterial != null) {
			renderer.sharedMaterial.renderQueue = renderQueue;
		}
		
		if (this.runOnlyOnce && Application.isPlaying) {
			this.enabled = false;
		}
	}
}
