/*
 * Mutes or restores a set of exposed AudioMixer parameters from a Button and remembers the choice
 * in PlayerPrefs. Awake reads the saved state, which defaults to on, and Start applies it to the
 * mixer; each click flips the state, saves it and applies it again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

[RequireComponent(typeof(Button))]
public class SoundToggleButton : MonoBehaviour
{
    #region Inspector
    [SerializeField]
    private Image _disabledImage = null;
    [SerializeField]
    private AudioMixer _audioMixer = null;
    [SerializeField]
    private string[] _mixerValues = null;
    
    [SerializeField]
    private string _playerPref = null;
    #endregion Inspector

    private bool isOn = true;

    private void Awake() 
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
        // Any stored value other than 1 counts as off.
        isOn = PlayerPrefs.GetInt(_playerPref, 1) == 1;
        _disabledImage.enabled = !isOn;
    }

    private void Start()
    {
        for (int i = 0; i < _mixerValues.Length; i++)
        {
            // On sets each parameter to 0 and off sets it to -80, the same mapping OnClick uses.
            _audioMixer.SetFloat(_mixerValues[i], isOn ? 0 : -80);
        }
    }

    private void OnClick()
    {
        isOn = !isOn;
        _disabledImage.enabled = !isOn;
        PlayerPrefs.SetInt(_playerPref, isOn ? 1 : 0);
        PlayerPrefs.Save();

        for (int i = 0; i < _mixerValues.Length; i++)
        {
            _audioMixer.SetFloat(_mixerValues[i], isOn ? 0 : -80);
        }
    }
}
