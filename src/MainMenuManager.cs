using UnityEngine;

/// <summary>
/// Main menu purchases: the selected car is bought with the saved coins ("TotalScore") and becomes
/// the car played.
/// </summary>
public class MainMenuManager : MonoBehaviour {

	public enum Upgradeables { BuyCar }

	public Upgradeables UpgradeType;
	public int selectedCar;
	public int[] carPrices;
	public CarBuyButton carBuyButton;

	void Start() {

		if(carBuyButton) {

			carBuyButton.ShowBuyButton(carPrices[selectedCar]);

		}

	}

	public void ApplyUpgrade() {

		switch(UpgradeType) {

		case Upgradeables.BuyCar:

			int coins = CryptoPlayerPrefs.GetInt("TotalScore", 0);

			// With too few coins nothing changes.
			if(coins >= carPrices[selectedCar]) {

				CryptoPlayerPrefs.SetInt("TotalScore", coins - carPrices[selectedCar]);
				CryptoPlayerPrefs.SetInt("PlayCar", selectedCar);
				CryptoPlayerPrefs.SetInt("CarId", selectedCar);
				carBuyButton.HideBuyButton();

			}

		break;

		}

	}

}
