/*
 * Runs the popup shown when a level is failed, gated by stored energy. With energy left it offers
 * continues and names the fail cause. With none it hides retry and offers restoring energy.
 * Continues cost 50 bones or an ad. Energy costs coins, and a shortfall opens the currency panel,
 * or a no-money popup in demo builds. All balances live on LogHandler.instance; each change is
 * saved and the shop labels are refreshed. Init and Deinit pair the subscriptions for the energy
 * widgets and this popup.
 */
using UnityEngine;

public class FailGamePopupScript : MonoBehaviour {
    public MovePanelScript GamePanel;
    public MovePanelScript BuyCurrencyPanel;
    public SettingsPanelScript SettingsPanelHandler;
    public BackButtonScript CurrencyBackButton;
    public GameObject ByLivesLabel;
    public GameObject ByFuelLabel;
    public GameObject ByTimeLabel;
    public GameObject ByScoreLabel;
    public GameObject ByEnergyLabel;
    public UILabel ContinuePriceLabel;
    public GameObject ContinueContainer;
    public GameObject AdContinueContainer;
    public GameObject NoMoneyPopup;
    public GameObject RetryButton;
    public GameObject RestoreContainer;
    public UILabel TotalBonesLabel;
    public EnergyTimerScript EnergyTimer;
    public EnergyLabelScript EnergyLabel;
    public GameObject BuyEnergyPopup;
    public UILabel AllEnergyPrice;
    public UILabel OneEnergyPrice;

    private string _levelName;

    public void Init() {
        EnergyLabel.Init();
        EnergyTimer.Init();
        // OnEnergyRestored is registered on the same event as the energy bars, so buying energy
        // while open brings the retry button back.
        LogHandler.instance.onCurrentEnergyUpdated += OnEnergyRestored;
    }

    public void Deinit() {
        EnergyLabel.Deinit();
        EnergyTimer.Deinit();
        LogHandler.instance.onCurrentEnergyUpdated -= OnEnergyRestored;
    }

    public void Open(bool withContinue, int failCauseIndex, bool isFirstTime) {
        ByLivesLabel.SetActive(false);
        ByFuelLabel.SetActive(false);
        ByTimeLabel.SetActive(false);
        ByScoreLabel.SetActive(false);
        ByEnergyLabel.SetActive(false);
        RestoreContainer.SetActive(false);

        // A previous zero-energy opening may have hidden retry, so it is restored before the
        // energy check.
        if (!RetryButton.activeSelf) RetryButton.SetActive(true);

        // Labels are refreshed before CurrentEnergy is read below.
        LogHandler.instance.UpdateCurrentEnergyLabels();

        Debug.Log("CURRENT ENERGY " + LogHandler.instance.CurrentEnergy);

        this.gameObject.SetActive(true);
        ContinueContainer.SetActive(false);
        AdContinueContainer.SetActive(false);

        if (LogHandler.instance.CurrentEnergy > 0) {
            if (withContinue) {
                ContinueContainer.SetActive(true);

                if (isFirstTime) AdContinueContainer.SetActive(true);

                // Offering a continue stops the energy timers.
                LogHandler.instance.ChangeEnergyTimersState(false);
            }

            // Cause 1 is lives, 2 fuel, 3 time and 4 score; any other index shows no cause label.
            if (failCauseIndex == 1) {
                ByLivesLabel.SetActive(true);
            }
            else if (failCauseIndex == 2) {
                ByFuelLabel.SetActive(true);
            }
            else if (failCauseIndex == 3) {
                ByTimeLabel.SetActive(true);
            }
            else if (failCauseIndex == 4) {
                ByScoreLabel.SetActive(true);
            }
        }
        else {
            // With no energy, retry is hidden and the restore option shown in its place, whatever
            // withContinue says.
            RetryButton.SetActive(false);
            ByEnergyLabel.SetActive(true);
            RestoreContainer.SetActive(true);
        }

        TotalBonesLabel.text = LogHandler.instance.BankBones.ToString();
        CurrencyShopHandler.OnBankCoinsChanged();
        CurrencyShopHandler.OnBankBonesChanged();
    }

    public void Close() {
        this.gameObject.SetActive(false);
    }

    public void OnReplayButtonPressed() {
        GameHandler.Instance.OnReplay();
        this.gameObject.SetActive(false);
    }

    public void OnMenuButtonPressed() {
        GamePanel.Disappear();
        _levelName = "MenuScene";
        AudioManager.instance.StopMusic(false);
        Destroy(AudioManager.instance.gameObject);
        GameHandler.Instance.OnMenuButtonPressed();
    }

    public void OnContinuePressed() {
        // A continue costs 50 bones; with exactly 50 it is allowed and leaves 0.
        if (LogHandler.instance.BankBones >= 50) {
            LogHandler.instance.BankBones -= 50;
            LogHandler.instance.SaveBankBones();
            CurrencyShopHandler.OnBankBonesChanged();
            GameHandler.Instance.ContinueGame();
            this.gameObject.SetActive(false);
        }
        else {
            if (!LogHandler.instance.IsDemoBuild) OpenCurrencyPanel();
            else NoMoneyPopup.SetActive(true);
        }
    }

    public void OnAdContinuePressed() {
        this.gameObject.SetActive(false);
        // The popup hides before the ad, and the ad callback then resumes the game.
        AdsHandler.instance.ShowAd(OnAdShown);
        FacebookController.AdsShowed("UnityAds", true);
    }

    void OnAdShown(bool state) {
        // The game continues whatever state the ad reports.
        GameHandler.Instance.ContinueGame();
    }

    public void OnNoMoneyPopupClose() {
        NoMoneyPopup.SetActive(false);
    }

    void OpenCurrencyPanel() {
        CurrencyBackButton.Activate(CloseCurrencyPanel);
        BuyCurrencyPanel.Appear();
        GamePanel.Disappear();
    }

    void CloseCurrencyPanel() {
        BuyCurrencyPanel.Disappear();
        GamePanel.Appear();
    }

    public void OnSettingsButtonPressed() {
        GamePanel.Disappear();
        SettingsPanelHandler.Open(OnSettingsPanelClose);
    }

    void OnSettingsPanelClose() {
        GamePanel.Appear();
    }

    public void OnRestoreEnergyPressed() {
        // Restoring costs 10 coins for one energy. It also sets the stored energy time to now and
        // resumes the game at once.
        if (LogHandler.instance.BankCoins >= 10) {
            LogHandler.instance.BankCoins -= 10;
            LogHandler.instance.SaveBankCoins();
            CurrencyShopHandler.OnBankCoinsChanged();

            LogHandler.instance.CurrentEnergy += 1;

           LogHandler.instance.SaveCurrentEnergy();

            LogHandler.instance.EnergyTime = LogHandler.instance.CurrentTime;
            LogHandler.instance.SaveEnergyTime();

            GameHandler.Instance.ContinueGame();
            this.gameObject.SetActive(false);
        }
        else {
            if (!LogHandler.instance.IsDemoBuild) OpenCurrencyPanel();
            else NoMoneyPopup.SetActive(true);
        }
    }

    void OnEnergyRestored() {
        // Acts only when retry was hidden, so updates while retry is shown change nothing.
        if (!RetryButton.activeSelf) {
            RetryButton.SetActive(true);
            RestoreContainer.SetActive(false);
        }
    }

    public void OnOpenEnergyPopup() {
        // At 5 energy or more, the buy popup does not open.
        if (LogHandler.instance.CurrentEnergy < 5) {
            BuyEnergyPopup.SetActive(true);
            // The full refill price is the piece price times the missing pieces: at 2 energy and a
            // price of 4, 4*(5-2) = 12.
            AllEnergyPrice.text = (LogHandler.instance.EnergyPiecePrice*(5 - LogHandler.instance.CurrentEnergy)).ToString();
            OneEnergyPrice.text = LogHandler.instance.EnergyPiecePrice.ToString();
        }
    }

    public void OnBuyAllEnergy() {
        // The price is recomputed at press time, so it matches the energy level when bought.
        int price = LogHandler.instance.EnergyPiecePrice * (5 - LogHandler.instance.CurrentEnergy);
        if (LogHandler.instance.BankCoins >= price) {
            LogHandler.instance.BankCoins -= price;
            LogHandler.instance.SaveBankCoins();
            CurrencyShopHandler.OnBankCoinsChanged();
            LogHandler.instance.CurrentEnergy = 5;
            LogHandler.instance.SaveCurrentEnergy();
            // A full refill zeroes the stored energy time and stops the timers.
            LogHandler.instance.EnergyTime = 0;
            LogHandler.instance.SaveEnergyTime();
            LogHandler.instance.ChangeEnergyTimersState(false);
            LogHandler.instance.UpdateCurrentEnergyLabels();

            BuyEnergyPopup.SetActive(false);
        }
        else {
            if (!LogHandler.instance.IsDemoBuild) OpenCurrencyPanel();
            else {
                NoMoneyPopup.SetActive(true);
                BuyEnergyPopup.SetActive(false);
            }
        }
    }

    public void OnBuyOneEnergy() {
        if (LogHandler.instance.BankCoins >= LogHandler.instance.EnergyPiecePrice) {
            LogHandler.instance.BankCoins -= LogHandler.instance.EnergyPiecePrice;
            LogHandler.instance.SaveBankCoins();
            CurrencyShopHandler.OnBankCoinsChanged();

            // The timer start moves to now only if a timer value is already stored; a stored time
            // of zero is left alone.
            if (LogHandler.instance.EnergyTime > 0) {
                LogHandler.instance.EnergyTime = LogHandler.instance.CurrentTime;
                LogHandler.instance.SaveEnergyTime();
            }

            LogHandler.instance.CurrentEnergy += 1;

            // Energy is clamped to 5; reaching it also stops the timers.
            if (LogHandler.instance.CurrentEnergy >= 5) {
                LogHandler.instance.CurrentEnergy = 5;
                LogHandler.instance.ChangeEnergyTimersState(false);
            }

            // Energy is saved after the clamp, so the stored value never exceeds 5 through this
            // path.
            LogHandler.instance.SaveCurrentEnergy();
            LogHandler.instance.UpdateCurrentEnergyLabels();

            BuyEnergyPopup.SetActive(false);
        }
        else {
            if (!LogHandler.instance.IsDemoBuild) OpenCurrencyPanel();
            else {
                NoMoneyPopup.SetActive(true);
                BuyEnergyPopup.SetActive(false);
            }
        }
    }

    public void OnCancelBuyEnergy() {
        BuyEnergyPopup.SetActive(false);
    }
}
