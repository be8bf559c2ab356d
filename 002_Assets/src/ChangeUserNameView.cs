/*
 * A popup for editing the user's name. Zenject calls Initialize, which fills the input field with
 * the stored name and wires up the buttons. A name must be 3 to 11 characters long. The text
 * colour flags this while typing, and the OK button checks it again. A valid name is written to
 * UserData, sent through UpdateUserName and reported to the ranking manager, and then the popup
 * hides. Show prefills the field from Facebook when the user is logged in.
 */
using Assets.Scripts.Helpers.Request.Server;
using Assets.Scripts.Helpers.UI;
using Assets.Scripts.Social;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ChangeUserNameView : Popup
{
    private UserDataManager _userDataManager;
    private SocialController _socialController;
    private Assets.Scripts.Data.RankingManager _rankingManager;
 
    [SerializeField] Button _backButton;
    [SerializeField] Button _okeyButton;
    [SerializeField] InputField _inputField;
    [SerializeField] Color _normalColor;
    [SerializeField] Color _errorColor;

    [Inject]
    public void Initialize(UserDataManager userDataManager
            ,SocialController socialController
        ,Assets.Scripts.Data.RankingManager rankingManager)
    {
        _userDataManager = userDataManager;
        _socialController = socialController;
        _rankingManager = rankingManager;
        
        _inputField.text = _userDataManager.UserData.userName;
        _okeyButton.onClick.AddListener(() =>
        {
            // Both bounds are inclusive: a 3-character name is accepted and a 12-character one is
            // rejected.
            if (_inputField.text.Length >= 3 && _inputField.text.Length <= 11)
            {
                _userDataManager.UserData.userName = _inputField.text;
                Debug.Log("User Name Changed To => " + _inputField.text);
                _userDataManager.UpdateUserName(_userDataManager.UserData.userName);
                _rankingManager.OnUserNameChanged(true);
                Hide();
            }                
            else
            {
                // Rejected input is not saved. The field goes back to the stored name and is shown
                // in the normal colour again.
                _inputField.text = _userDataManager.UserData.userName;
                _inputField.textComponent.color = _normalColor;
            }
        });

        // Runs on every edit, so the text turns to the error colour as soon as the length falls
        // outside 3 to 11.
        _inputField.onValueChanged.AddListener((userName) =>
        {
            Debug.Log("User Name => "+userName);
            if (userName.Length < 3 || userName.Length > 11)
                _inputField.textComponent.color = _errorColor;
            else
                _inputField.textComponent.color =  _normalColor;
        });

        _backButton.onClick.AddListener(()=>
        {
            Hide();
        });
    }

    public override void Show()
    {
        if (_socialController.IsLoggedIn)
        {
            // Only the text before the first space is kept, so "First Last" becomes "First". This
            // prefill is not length-checked until OK is pressed.
            _inputField.text = _socialController.FacebookUserName.Split(' ')[0];
        }
        base.Show();
    }
}
