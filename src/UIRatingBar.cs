using UnityEngine;
using UnityEngine.UI;

public class UIRatingBar : UIContainer {
	private const float RATIO = 100f;
	public UIIndicator[] indicators;
	private const int FULL = 0;
	private const int HALF = 1;
	private const int NONE = 2;
	
	public void SetRating (float value) {
		// Each indicator stands for one unit of the scaled rating. With 5 indicators and 0.5, the
		// scaled value is 2.5: two full, the third half, the rest empty. Half needs a fractional
		// part of at least 0.5.
		float rating = value * indicators.Length;
		for(int i = 0; i < indicators.Length; i++) {
			int iter = i + 1;
			if(rating >= iter) {
				indicators[i].SetState(FULL);
			} else if(rating >= 0.5f + (iter - 1)) {
				indicators[i].SetState(HALF);
			} else {
				indicators[i].SetState(NONE);
			}
		}
	}
}
