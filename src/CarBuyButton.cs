/*
 * Two-tap purchase button for a car. The first tap arms it, swapping the lock, coins and price for
 * the buy-now text. A second tap sets the menu manager's upgrade type to BuyCar and applies it.
 * Update disarms the button once buyTimeOutButton seconds pass after arming. Showing and hiding
 * the button move it vertically rather than deactivating it.
 */
using UnityEngine;

public class CarBuyButton : MonoBehaviour {

    public tk2dSprite leftButton;
    public tk2dSprite rightButton;
    public Renderer buttonLock;
    public Renderer coins;
    public Renderer buyNowText;
    public tk2dTextMesh price;
    public float buyTimeOutButton = 10f;
    bool readyBuy;
    float buttonOffset;
    float buyPressedtime;

    public MainMenuManager menuManager;
    public MainMenuManager.Upgradeables upgradables;

    // Use this for initialization
    void Awake() {
        menuManager = GameObject.Find("_MainMenuManager").GetComponent<MainMenuManager>();
        upgradables = MainMenuManager.Upgradeables.BuyCar;
        DisableBuy();
    }

    void Start() {
        // This is half the distance between the two arrow sprites, so with arrows at x = -4 and x
        // = 4 the button sits at x = 0, midway between them.
        buttonOffset = Mathf.Abs(leftButton.transform.position.x - rightButton.transform.position.x) / 2;
        transform.position = new Vector3(rightButton.transform.position.x - buttonOffset, 0, 0);
    }
    // Update is called once per frame
    void Update() {
        // The counter stops growing at 10, and EnableBuy resets it to 0 to restart the timeout.
        if (buyPressedtime < 10) {
            buyPressedtime += Time.deltaTime;

            if (buyPressedtime > buyTimeOutButton) {
                DisableBuy();
            }
        }
    }

    void BuyPressButton() {
        if (!readyBuy) {
            EnableBuy();
        } else {
            if (menuManager) {
                menuManager.UpgradeType = upgradables;
                menuManager.ApplyUpgrade();
            }

            Debug.Log("Buy Car");
        }
    }

    void DisableBuy() {
        readyBuy = false;
        buttonLock.enabled = true;
        buyNowText.enabled = false;
        coins.enabled = true;
        price.renderer.enabled = true;
    }

    void EnableBuy() {
        readyBuy = true;
        buyPressedtime = 0;
        buttonLock.enabled = false;
        buyNowText.enabled = true;
        coins.enabled = false;
        price.renderer.enabled = false;
    }

    public void HideBuyButton() {
        transform.localPosition = new Vector3(transform.localPosition.x, 2000, 0);
    }

    public void ShowBuyButton(int carprice = 10000) {
        price.text = carprice.ToString();
        DisableBuy();
        transform.localPosition = new Vector3(transform.localPosition.x, 0, 0);
    }
}
