/*
 * Scrolls background layers left at three speed tiers while activated and wraps tiles back to the
 * right. Layers 0 and 3 share the fastest speed, 1 and 4 the middle one, and layer 2 the slowest,
 * never wrapping; at least five layers must be assigned.
 */
using UnityEngine;

public class BGOutsideController : MonoBehaviour {

	[SerializeField] Transform[] layers;
	float[] layerSpeed = new float[] { 3f, 0.2f, 0.015f };
	Vector3 speed = new Vector3();
	public static BGOutsideController Instance { get; set; }
	void Start () {
		Instance = this;
	}

	bool isActivated;
	public void Active() {
		isActivated = true;
	}

	public void Deactive() {
		isActivated = false;
	}

 	Vector3 defPosL1 = new Vector3(5.6f, -4.39f), defPosL2 = new Vector3(5.6f, -1.89f);

	private void Update()
	{
		if (!isActivated) {
			return;
		}

		// Uses a fixed 0.016 step per frame instead of Time.deltaTime, e.g. layer 2 moves 0.015 ×
		// 0.016 = 0.00024 units each frame.
		speed.x = layerSpeed[2] * 0.016f;


		layers[2].localPosition -= speed;

		speed.x = layerSpeed[1] * 0.016f;


		layers[1].localPosition -= speed;
		layers[4].localPosition -= speed;

		// A tile past x = -5.6 jumps to defPosL2 at x = 5.6, 11.2 units to the right, which keeps
		// it in its own row at y = -1.89.
		if (layers[1].localPosition.x <= -5.6f) {
			layers[1].localPosition = defPosL2;
		}
		if (layers[4].localPosition.x <= -5.6f) {
			layers[4].localPosition = defPosL2;
		}

		speed.x = layerSpeed[0] * 0.016f;

		layers[0].localPosition -= speed;
		layers[3].localPosition -= speed;

		if (layers[0].localPosition.x <= -5.6f) {
			layers[0].localPosition = defPosL1;
		}
		if (layers[3].localPosition.x <= -5.6f) {
			layers[3].localPosition = defPosL1;
		}
	}
}
