/*
 * Drives an upgrade bar: a fill image for the current level, a second image for the highest level
 * available, and a buy button with a price label.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bar : MonoBehaviour
{
	[SerializeField]
	private Image availableImage;
	[SerializeField]
	private Image fillImage;
	[SerializeField]
	private GameObject buyButton;
	[SerializeField]
	private Text priceText;
	private float stepSize = 0.1f;

	public float Value
	{
		set
		{
			// Uses the step from the last SetBarRange call, or 0.1 before the first call.
			fillImage.fillAmount = value * stepSize;
		}
	}

	public int Price
	{
		set
		{
			priceText.text = value.ToString();
		}
	}

	public void SetBarRange(int maxValue, int startValue, int maxAvailableValue)
	{
		// stepSize turns a level into a fill fraction: maxValue 5 gives 0.2, so a level of 3 fills
		// 0.6.
		stepSize = 1f / maxValue;
		availableImage.fillAmount = maxAvailableValue * stepSize;
		fillImage.fillAmount = startValue * stepSize;
	}

	public void ShowBuyButton(bool show = true)
	{
		buyButton.SetActive(show);
		// The price label's parent is shown or hidden together with the button.
		priceText.transform.parent.gameObject.SetActive(show);
	}
}
