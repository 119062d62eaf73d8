/*
 * At start, writes queue to the first shared material, then queues[i] to slot i, overwriting slot
 * 0; a null queues skips all.
 */
using UnityEngine;

[AddComponentMenu("Effects/SetRenderQueue")]
[RequireComponent(typeof(Renderer))]
public class SetRenderQueue : MonoBehaviour {
	public int[] queues;
	public int queue = 1;

	protected void Start() {
		if (!renderer || !renderer.sharedMaterial || queues == null)
			return;

		renderer.sharedMaterial.renderQueue = queue;
		for (int i = 0; i < queues.Length && i < renderer.sharedMaterials.Length; i++) {
			renderer.sharedMaterials[i].renderQueue = queues[i];
		}
	}
}
