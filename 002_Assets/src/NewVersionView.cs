/*
 * A popup that asks the user to update the app. ShowPopup places the dimmer directly behind the
 * popup, remembers the offered version and shows the popup. When the update is not necessary it
 * also reveals the Later button. Later saves that version under "VersionControl" and hides the
 * popup. Hide puts the dimmer back at its original position.
 */
using Assets.Scripts.Helpers.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class NewVersionView : Popup
{
    [SerializeField] Button _updateNowButton;
    [SerializeField] Button _laterButton;
    
    public bool IsActive= false;
    public static bool IsShowed = false;

    private string _latestVersion;
    private int _dimmerChildIndex;

    protected override void Init()
    {
        base.Init();
        // Saves the dimmer's starting sibling index so that Hide can restore it.
        _dimmerChildIndex = DimmerView.transform.GetSiblingIndex();
        // Later stays hidden until ShowPopup decides whether the update is optional.
        _laterButton.gameObject.SetActive(false);
        _updateNowButton.onClick.AddListener(()=>
        {
            Application.OpenURL("market://details?id=com.raldadex.pliq");
        });

        _laterButton.onClick.AddListener(() =>
        {
            ObscuredPrefs.SetString("VersionControl",_latestVersion);
            Hide();
        });
    }

    public void ShowPopup(bool isNecessarry, string verNumber = "0")
    {
        // One index below the popup makes the dimmer render immediately beneath it.
        DimmerView.transform.SetSiblingIndex(transform.GetSiblingIndex() - 1);
        _latestVersion = verNumber;
        Show();
        _laterButton.gameObject.SetActive(!isNecessarry);
    }

    public override void Show()
    {
        IsActive = true;
        base.Show();
    }

    public override void Hide()
    {
        DimmerView.transform.SetSiblingIndex(_dimmerChildIndex);
        IsActive = false;
        // Static, so it is shared by every instance and stays true after the first hide.
        IsShowed = true;
        base.Hide();
    }
}
