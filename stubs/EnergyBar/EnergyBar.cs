// Plain stand-in for Energy Bar Toolkit, which no registry serves: the bar's value and its renderer's
// size and position. Nothing is drawn.
using UnityEngine;

public class EnergyBar : MonoBehaviour {
	public int valueCurrent;

	public void SetValueCurrent(int value) {
		valueCurrent = value;
	}
}

namespace EnergyBarToolkit {

	public class EnergyBarRenderer : MonoBehaviour {
		public Vector2 size;
		public Vector2 screenPosition;
	}
}
