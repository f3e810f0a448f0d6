using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screens and texts of the tap game, on the same object as _stage_control. _UI_OBJS holds [0] the
/// canvas for the life icons, [1] the in-game HUD, [2] the start panel and [3] the game-over panel.
/// </summary>
public class _UI_Control : MonoBehaviour {

    public GameObject[] _UI_OBJS;
    public Sprite _attemp;
    public GameObject _new_record;

    //Texts
    public Text _best_score_text;
    public Text _score_text;
    public Text _level_text;

    //Options
    public Text _fx_text;
    public Text _music_text;

    public void _update_best_score(int _value) {
        _best_score_text.text = _value.ToString();
    }

    public void _update_score(int _value) {
        _score_text.text = _value.ToString();
    }

    public void _update_level(int _value) {
        _level_text.text = _value.ToString();
    }

    /// <summary>
    /// Inactive graphics are tinted too, since the HUD is still hidden when a new game is configured.
    /// </summary>
    public void _change_hud(Color _c) {
        foreach (Graphic _g in _UI_OBJS[1].GetComponentsInChildren<Graphic>(true))
        {
            _g.color = _c;
        }
    }

    public void _ingame(bool _show) {
        _UI_OBJS[1].SetActive(_show);
    }

    public void _gameover(bool _show) {
        _UI_OBJS[3].SetActive(_show);
    }

    public void _update_fx_button(bool _on) {
        _fx_text.text = _on ? "ON" : "OFF";
    }

    public void _update_music_button(bool _on) {
        _music_text.text = _on ? "ON" : "OFF";
    }
}
