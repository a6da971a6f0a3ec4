/*
 * While IsBlinking is true, flips the enabled state of each listed UI graphic every blinkDelay
 * seconds, and re-enables them all when blinking stops. The time check runs in FixedUpdate, so
 * each toggle lands on a physics tick.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlinkUI : MonoBehaviour
{
	[SerializeField]
	private MaskableGraphic[] blinkingUiComponents;
	private bool isBlinking;
	private float nextToggleTime;
	[SerializeField]
	private float blinkDelay = 0.5f;

	public bool IsBlinking
	{
		get
		{
			return isBlinking;
		}
		set
		{
			isBlinking = value;
			if (isBlinking)
			{
				// Starting waits one full delay before the first toggle.
				nextToggleTime = Time.time + blinkDelay;
				return;
			}
			// Stopping makes every graphic visible, so none is left hidden partway through a
			// blink.
			foreach (MaskableGraphic maskableGraphic in blinkingUiComponents)
			{
				maskableGraphic.enabled = true;
			}
		}
	}

	private void Start()
	{
		if (blinkingUiComponents.Length < 1)
		{
			Debug.LogError("Не указан компонент, который должен мигать");
		}
	}

	private void FixedUpdate()
	{
		if (!isBlinking || nextToggleTime >= Time.time)
		{
			return;
		}
		foreach (MaskableGraphic maskableGraphic in blinkingUiComponents)
		{
			maskableGraphic.enabled = !maskableGraphic.enabled;
		}
		nextToggleTime = Time.time + blinkDelay;
	}
}
