using UnityEngine;

/// <summary>
/// One tile of the tap game grid. A target is tinted and counts its seconds down; a tap reports the
/// tile and its whole seconds left to _stage_control.
/// </summary>
public class _platform : MonoBehaviour {

    public SpriteRenderer _sprt;

    float _time_left;
    bool _counting;

    public void _start_time(int _seconds, Color _c) {
        _sprt.color = _c;
        _time_left = _seconds;
        _counting = true;
    }

    public void _stop_time() {
        _counting = false;
        _time_left = 0;
        _sprt.color = _stage_control.instance._random_color();
    }

    void Update() {
        // The first target waits for a tap, and nothing runs out after game over or while a level
        // loads.
        if (!_counting || _stage_control.instance._is_gameover || _stage_control.instance._first_hexagon)
            return;

        _time_left -= Time.deltaTime;
        if (_time_left <= 0)
        {
            // A target that runs out costs a life and goes back to the pool.
            _counting = false;
            _stage_control.instance._error();
            _stage_control.instance._resetgo(transform);
        }
    }

    void OnMouseDown() {
        // Taps only count once the grid has settled.
        if (_stage_control.instance._is_gameover)
            return;

        // A target tapped with 2.3 s left is worth 3 seconds; any other tile passes 0.
        _stage_control.instance._move_player_to(transform, _counting ? Mathf.CeilToInt(_time_left) : 0);
    }
}
