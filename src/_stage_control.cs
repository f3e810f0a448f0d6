/*
 * Runs a tap-the-marked-tile game. Awake keeps a copy of the configuration and builds the attempt
 * icons, and _start_game or _retry_game then call _configure_level and _create_level, which lay
 * platforms out in rows and animate them in. When that animation ends, _random_colors marks one
 * pooled platform "good", and once _first_hexagon is cleared, _generate_new_plt keeps marking more
 * on a timer. _move_player_to handles each tap: it scores or costs an attempt, jumps the player,
 * returns tiles to the pool and loads the next level at the score threshold. The flags
 * _is_gameover, _loading_level and _first_hexagon decide whether that timer chain runs.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class _stage_control : MonoBehaviour {

    private static _stage_control _instance;
    /// <summary>
    /// Looks the instance up with FindObjectOfType on first use and caches it, so it returns null
    /// when the scene has none.
    /// </summary>
    public static _stage_control instance
    {
        get
        {
            if (!_instance) _instance = FindObjectOfType(typeof(_stage_control)) as _stage_control;
            return _instance;
        }
    }

    /* Game Settings */
    public GameObject _Platforms;
    public GameObject _good_particles;
    public _gameconfig _game_configuration;
    [HideInInspector]
    public bool _is_gameover = true;

    /// <summary>
    /// A JSON round-trip copy made in Awake, so _retry_game can restore the values that
    /// _configure_level raises and _error decrements.
    /// </summary>
    _gameconfig _game_configuration_original;

    Transform _player;
    Transform _all_parent;
    //ALTERNATIVE OBJ'S
    Transform _last_obj;
    float _size_platforms;
    bool _jumping;
	[HideInInspector]
    public bool _first_hexagon = true;
    /// <summary>
    /// [0] is the row count, [1] the platforms per row, and [2] and [3] the min and max passed to
    /// each platform's _start_time.
    /// </summary>
    int[] _intdats = new int[4];

    //Score
    int _score;
    int _level;
    int _score_to_next_level;

    //Config
    List<Transform> _cubeslist = new List<Transform>();
    List<Transform> _cubeslist_active = new List<Transform>();
    Color[] _Colors;
    /// <summary>
    /// -1 means no row has been placed yet, so the first row stays at z 0.
    /// </summary>
    float _last_line_z = -1;

    //malucagem
    IEnumerator _crtr, _anim_out, _playermove;

    // Attemps
    Image[] _UI_attemps = new Image[0];

    //Color
    Color[] _touch_c = new Color[3];
    //Platform
    float _jump_time = .2f;
    //Player
    Vector3 _player_reset_po = new Vector3(100, 0, -50);

    [HideInInspector]
    public bool _loading_level;

    //FX
    bool _fx = true;
    bool _music = true;
    [HideInInspector]
    public AudioSource[] _sounds;

    public void _start_timer() {
        _first_hexagon = false;
    }

    /// <summary>
    /// The icon count is fixed here from the starting _attemps, and _retry_game later resets
    /// _attemps to that count.
    /// </summary>
    void Awake() {
        //BESTSCORE
        if (PlayerPrefs.HasKey("bscore"))
        {
            GetComponent<_UI_Control>()._update_best_score(PlayerPrefs.GetInt("bscore"));
        }
        //UPDATE ORIGINAL GAME CONFIGURATION
        _game_configuration_original = JsonUtility.FromJson<_gameconfig>(JsonUtility.ToJson(_game_configuration));

        //GET PLAYER OBJ
        _player = GameObject.Find("_Player").transform;
        _player.position = _player_reset_po;

        //CREATE GAME ATTEMPS
        _create_attemps();
    }

    public void _start_game() {
        GetComponent<_UI_Control>()._UI_OBJS[2].SetActive(false);

        _configure_level();
        _create_level();
    }

    /// <summary>
    /// _level goes back to 0 so that _configure_level skips the per-level escalation and uses the
    /// restored values unchanged.
    /// </summary>
    public void _retry_game() {
         _level = 0;
        _game_configuration = JsonUtility.FromJson<_gameconfig>(JsonUtility.ToJson(_game_configuration_original));
        for (int i = 0; i < _UI_attemps.Length; i++)
        {
            _UI_attemps[i].enabled = true;
        }
        _game_configuration._attemps = _UI_attemps.Length;

        _configure_level();
        _create_level();
    }

    /// <summary>
    /// The escalation writes back into _game_configuration, so it compounds: with 5000 to win,
    /// level 1 gives 5000 + 5000*1 = 10000 and level 2 gives 10000 + 10000*2 = 30000.
    /// </summary>
    void _configure_level() {
        if (_level > 0) {
            _game_configuration._score_to_win_level = _game_configuration._score_to_win_level + (_game_configuration._score_to_win_level * _level);
            
            // The int Random.Range excludes its max, so level 1 always gets 2 here; the maximum
            // then falls in min..3, or is exactly 4 when the minimum is 4.
            _game_configuration._vertical_lines._minimum = UnityEngine.Random.Range(2, (2 + _level));
            if (_game_configuration._vertical_lines._minimum > 4) {
                _game_configuration._vertical_lines._minimum = 4;
            }
            _game_configuration._vertical_lines._maximum = UnityEngine.Random.Range(_game_configuration._vertical_lines._minimum, 4);
            
            // The horizontal minimum is clamped to 9 and the maximum falls in min..8, or is 9 when
            // the minimum is 9.
            _game_configuration._horizontal_lines._minimum = UnityEngine.Random.Range(2, (_level + UnityEngine.Random.Range(2, 5)));
            if (_game_configuration._horizontal_lines._minimum > 9) {
                _game_configuration._horizontal_lines._minimum = 9;
            }
            _game_configuration._horizontal_lines._maximum = UnityEngine.Random.Range(_game_configuration._horizontal_lines._minimum, 9);

            // Each level shortens the gap between new targets by up to 0.25 s, with a floor of 0.5
            // s.
            _game_configuration._time_to_create_new_platform = (_game_configuration._time_to_create_new_platform - UnityEngine.Random.Range(.0f, .25f));
            if (_game_configuration._time_to_create_new_platform < .5f) {
                _game_configuration._time_to_create_new_platform = .5f;
            }
        }

        //COLORS
        _Colors = new Color[UnityEngine.Random.Range(_game_configuration._level_color._minimum, _game_configuration._level_color._maximum)];

        // Picks without repeats by removing each chosen colour from a working copy of the palette.
        List<Color> colorlist = new List<Color>();
        for (int i = 0; i < _game_configuration._color_list.Length; i++) {
            colorlist.Add(_game_configuration._color_list[i]);
        }
        for (int i = 0; i < _Colors.Length; i++) {
            int index = UnityEngine.Random.Range(0, (colorlist.Count));
            _Colors[i] = colorlist[index];
            colorlist.RemoveAt(index);
        }
        for (int i = 0; i < _touch_c.Length; i++) {
            int index = UnityEngine.Random.Range(0, (colorlist.Count));
            _touch_c[i] = colorlist[index];
            colorlist.RemoveAt(index);
        }

        //SCORE NEXT LEVEL
        _score_to_next_level = _game_configuration._score_to_win_level;

        // With vertical min 2 and max 4 this yields 2 or 3 rows; when min equals max the result is
        // min.
        _intdats[0] = UnityEngine.Random.Range(_game_configuration._vertical_lines._minimum, _game_configuration._vertical_lines._maximum);
        _intdats[1] = UnityEngine.Random.Range(_game_configuration._horizontal_lines._minimum, _game_configuration._horizontal_lines._maximum);
        //HEXAGON COLOR CHANGE TIME
        _intdats[2] = _game_configuration._platforms_time._minimum;
        _intdats[3] = _game_configuration._platforms_time._maximum;

        GetComponent<_UI_Control>()._change_hud(_touch_c[0]);
        for (int i = 0; i < _UI_attemps.Length; i++)
        {
            _UI_attemps[i].color = _touch_c[0];
        }
    }

    /// <summary>
    /// Icons sit 100 units apart from local (-780, 335) on the first UI object, so 3 attempts land
    /// at x -780, -680 and -580.
    /// </summary>
    void _create_attemps() {
        _UI_attemps = new Image[_game_configuration._attemps];
        Transform canv = GetComponent<_UI_Control>()._UI_OBJS[0].transform;
        float _x = -780;
        float _y = 335;
        for (int i = 0; i < _game_configuration._attemps; i++)
        {
            GameObject _go = new GameObject();
            _go.AddComponent<RectTransform>();
            _go.AddComponent<CanvasRenderer>();
            _go.AddComponent<Image>();
            _go.name = "_Attemp";
            _go.transform.parent = canv;
            _go.transform.localPosition = new Vector3(_x, _y, 0);
            _go.transform.localScale = new Vector3(.8f, .8f, .8f);
            _go.GetComponent<Image>().sprite = GetComponent<_UI_Control>()._attemp;
            _x += 100;

            _UI_attemps[i] = _go.GetComponent<Image>();
        }
    }

    /// <summary>
    /// Destroying the old parent removes every row and platform of the previous level. The lists
    /// are cleared because they would still hold those transforms.
    /// </summary>
    void _create_all_parent() {
        if (_all_parent != null)
        {
            Destroy(_all_parent.gameObject);
            _cubeslist.Clear();
            _cubeslist_active.Clear();
        }

        _all_parent = new GameObject().transform;
        _all_parent.position = new Vector3(0, 0, 0);
        _all_parent.name = "All_Parent";
    }

    /// <summary>
    /// _load_new_level passes false, which keeps the running score and the in-game UI.
    /// </summary>
    void _create_level(bool _reset_all = true) {
        _create_all_parent();

        //UPDATE SCORE & LEVEL UI
        if (_reset_all)
        {
            _score = 0;
            _add_score(0);

            GetComponent<_UI_Control>()._gameover(false);
            GetComponent<_UI_Control>()._ingame(true);
        }

        //RESET PLAYER POSITION
        _player.position = _player_reset_po;

        _last_obj = null;
        _last_line_z = -1;

        for (int i = 0; i < _intdats[0]; i++)
        {
            _create_line();
        }
        // During a level load the second-to-last platform is dropped from the pool, so it is never
        // activated, animated or picked as a target.
        if (_loading_level)
        {
            _cubeslist.RemoveAt(_cubeslist.Count - 2);
        }

        // The half-size terms cancel, so _x and _z equal the last platform's position. The parent
        // is shifted by half of it: a last platform at (12, 0, 8) moves the parent to (-6, 0, -4).
        float _half = _size_platforms / 2;
        float _x = -_half + (_last_obj.position.x + _half);
        float _z = -_half + (_last_obj.position.z + _half);

        _all_parent.position = new Vector3((-_x / 2), 0, (-_z / 2));

        Vector3[] _start = new Vector3[_cubeslist.Count];
        Vector3[] _end = new Vector3[_cubeslist.Count];
        Vector3[] _rot = new Vector3[_cubeslist.Count];
        Vector3[] _scale = new Vector3[_cubeslist.Count];

        // Each laid-out position is saved, then the platform is scattered to integer x and z in
        // -45..44 with a random yaw and 0.5 to 1 x/z scale, and shown.
        for (int i = 0; i < _cubeslist.Count; i++)
        {
            _start[i] = _cubeslist[i].transform.position;
            _cubeslist[i].transform.position = new Vector3(UnityEngine.Random.Range(-45, 45), 0, UnityEngine.Random.Range(-45, 45));
            _end[i] = _cubeslist[i].transform.position;
            _cubeslist[i].transform.eulerAngles = new Vector3(0, UnityEngine.Random.Range(-180, 180), 0);
            _rot[i] = _cubeslist[i].transform.eulerAngles;
            _cubeslist[i].transform.localScale = new Vector3(UnityEngine.Random.Range(.5f, 1), 1, UnityEngine.Random.Range(.5f, 1));
            _scale[i] = _cubeslist[i].transform.localScale;
            //MOVE
            _cubeslist[i].gameObject.SetActive(true);
        }

        _loading_level = false;

        // Stops any previous intro so two coroutines don't drive the same transforms; the arrays
        // are passed swapped so platforms fly from scattered to laid-out.
        if (_anim_out != null) StopCoroutine(_anim_out);
        if (!_loading_level)
        {
            _anim_out = _animation_out(_end, _start, _rot, _scale);
            StartCoroutine(_anim_out);
        }

        GetComponent<_UI_Control>()._update_level(_level);
    }

    /// <summary>
    /// Interpolates every platform over one second by index into _cubeslist, so the list must not
    /// change meanwhile; Vector3.Slerp clamps t, so the last frame lands exactly on the layout,
    /// unit scale and zero rotation.
    /// </summary>
    IEnumerator _animation_out(Vector3[] _start, Vector3[] _end, Vector3[] _rot,  Vector3[] _scale) {
        float ElapsedTime = 0.0f;
        var TotalTime = 1.0f; //change this for faster/slower animation
        while (ElapsedTime < TotalTime)
        {
            ElapsedTime += Time.deltaTime;

            for (int i = 0; i < _start.Length; i++)
            {
                _cubeslist[i].transform.position = Vector3.Slerp(_start[i], _end[i], ElapsedTime / TotalTime);
                _cubeslist[i].transform.localScale = Vector3.Slerp(_scale[i], new Vector3(1, 1, 1), ElapsedTime / TotalTime);
                _cubeslist[i].transform.eulerAngles = Vector3.Slerp(_rot[i], new Vector3(0, 0, 0), ElapsedTime / TotalTime);
            }

            yield return null;
        }

        // Opens play and picks the first target.
        _is_gameover = false;

        _cubeslist.RemoveAll(t => t == null);

        _random_colors();
    }

    /// <summary>
    /// Builds one row of _intdats[1] platforms. The x step is width/1.3, and posSum alternates so z
    /// goes 0, -pos_z, 0, …: the first tile sits at (0,0,0), the second at (pos_x,0,-pos_z) and the
    /// third at (2*pos_x,0,0).
    /// </summary>
    void _create_line() {
        GameObject _line = new GameObject();
        _line.transform.position = new Vector3(0, 0, 0);
        _line.AddComponent<_line>();
        _line.GetComponent<_line>()._objs = new Transform[_intdats[1]];

        Transform last = null;
        float posSum = 1, pos_x = 0, pos_z = 0;
        for (int i = 0; i < _intdats[1]; i++)
        {
            GameObject _go = _generate_platform();
            _go.SetActive(false);
            _line.GetComponent<_line>()._objs[i] = _go.transform;

            // Holds the width of the most recent platform, which _create_level uses for centring.
            _size_platforms = _go.GetComponent<_platform>()._sprt.gameObject.GetComponent<Renderer>().bounds.size.x;
            if (pos_x == 0)
            {
                pos_x = _go.GetComponent<_platform>()._sprt.gameObject.GetComponent<Renderer>().bounds.size.x / 1.3f;
                pos_z = _go.GetComponent<_platform>()._sprt.gameObject.GetComponent<Renderer>().bounds.size.z / 2;
            }

            _go.transform.parent = _line.transform;
            _go.transform.position = new Vector3(0, 0, 0);

            if (posSum == 0)
            {
                posSum = (last.position.z - pos_z);
            } else
            {
                posSum = 0;
            }

            if (last == null)
            {
                _go.transform.position = new Vector3(0, 0, 0);
            }
            else
            {
                _go.transform.position = new Vector3((last.position.x + pos_x), 0, posSum);
            }

            //CONFIGURE
            last = _go.transform;

            _last_obj = _go.transform;

            _update_color(_go.GetComponent<_platform>()._sprt.gameObject.GetComponent<SpriteRenderer>());
            _cubeslist.Add(_go.transform);
        }

        // Each later row sits 2*pos_z + 0.63 beyond the previous row's z. Moving the row object
        // after its children are placed carries them along.
        if (_last_line_z != -1)
            _line.transform.position = new Vector3(0, 0, ((_last_line_z + pos_z * 2) + .63f));

        _last_line_z = _line.transform.position.z;

        if (_intdats[1] % 2 == 0)
        {
            int cent = Mathf.Abs(_intdats[1] / 2);
            //JÁ ESTA CENTRALIZADO
        }
        else
        {
            int cent = Mathf.Abs(_intdats[1] / 2);
        }
        
        _line.transform.parent = _all_parent;
    }

    GameObject _generate_platform() {
        return Instantiate(_Platforms);
    }

    /// <summary>
    /// Entry point for a tap. A "good" tile plays sound 0 and adds _time*_score_on_touch, and any
    /// other tile plays sound 1 and costs an attempt. If the game is still running afterwards, the
    /// player jumps to the tile.
    /// </summary>
    public void _move_player_to(Transform _go, int _time) {
        if (_go.name == "good")
        {
            //good action
            if (_fx)
                _sounds[0].Play();

            _add_score(_time);

            GameObject particle = Instantiate(_good_particles);
            particle.GetComponent<ParticleSystem>().startColor = _go.GetComponent<_platform>()._sprt.color;
            particle.transform.position = _go.position;

            //LEVEL COMPLETE
            if (_score >= _score_to_next_level)
            {
                // The flag is set before loading so that _create_level drops a pool entry and
                // _random_colors doesn't start a timer during the rebuild.
                _loading_level = true;
                _load_new_level();
            }
            else
            {
                _resetgo(_go);
            }
            Destroy(particle, 5);
            //FIRST HEXAGON
            if (_first_hexagon) {
                _first_hexagon = false;
				_random_colors();
			}
        }
        else
        {
            if (_fx)
                _sounds[1].Play();

            _error();
        }

        if (!_is_gameover)
        {
            _playermove = _jump(_go.position);
            StartCoroutine(_playermove);
            // _resetgo has already pooled a tapped target, and a wrongly tapped tile never left the
            // pool, so the tile goes back only when it is neither pooled nor picked as a target again.
            if (_go.name != "good" && !_cubeslist.Contains(_go))
            {
                _cubeslist.Add(_go.GetComponent<Transform>());
                _cubeslist_active.Remove(_go.GetComponent<Transform>());
            }
        }
    }

    /// <summary>
    /// Lerps over _jump_time (0.2 s) once per frame. The loop exits before t reaches 1, so the
    /// final line snaps the player onto the target.
    /// </summary>
    IEnumerator _jump(Vector3 _end) {
        _jumping = true;
        Vector3 _start = _player.position;
        float elapsedTime = 0f;
        while (elapsedTime < _jump_time)
        {
            _player.position = Vector3.Lerp(_start, _end, (elapsedTime / _jump_time));
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        _player.position = _end;
        _jumping = false;
    }

    /// <summary>
    /// Moves one random pooled platform to the active list and marks it "good" with an integer
    /// timer in [2]..[3]-1. The pool must be non-empty, because Range(0,0) returns 0 and the index
    /// then throws.
    /// </summary>
    void _random_colors() {
        int random = UnityEngine.Random.Range(0, (_cubeslist.Count));

        _cubeslist[random].gameObject.name = "good";
        _cubeslist[random].GetComponent<_platform>()._start_time(UnityEngine.Random.Range(_intdats[2], _intdats[3]), _touch_c[0]);
        _cubeslist_active.Add(_cubeslist[random]);
        _cubeslist.Remove(_cubeslist[random]);

        // Each call schedules at most one follow-up, and _crtr keeps the latest wait so _gameover
        // can cancel it.
        if (!_is_gameover && !_loading_level && !_first_hexagon)
        {
            _crtr = _generate_new_plt();
            StartCoroutine(_crtr);
        }
    }

    IEnumerator _generate_new_plt() {
        yield return new WaitForSeconds(_game_configuration._time_to_create_new_platform);
        _random_colors();
    }

    /// <summary>
    /// With 3 attempts, the first miss hides icon 2, the second hides icon 1, and the third ends
    /// the game with icon 0 still shown.
    /// </summary>
    public void _error() {
        _game_configuration._attemps--;
        if (_game_configuration._attemps <= 0)
        {
            _gameover();
        }
        else
        {
            _UI_attemps[_game_configuration._attemps].enabled = false;
        }
    }

    void _gameover() {
        _is_gameover = true;
        // The chain has not started when the game ends before the first good tap.
        if (_crtr != null) StopCoroutine(_crtr);
        GetComponent<_UI_Control>()._ingame(false);
        GetComponent<_UI_Control>()._gameover(true);

        // PlayerPrefs.GetInt returns 0 for a missing key, so any positive first score becomes the
        // record.
        if (_score > PlayerPrefs.GetInt("bscore"))
        {
            PlayerPrefs.SetInt("bscore", _score);
            GetComponent<_UI_Control>()._update_best_score(PlayerPrefs.GetInt("bscore"));
            GetComponent<_UI_Control>()._new_record.SetActive(true);
        } else
        {
            GetComponent<_UI_Control>()._new_record.SetActive(false);
        }
    }

    void _update_color(SpriteRenderer _r) {
        _r.color = _Colors[UnityEngine.Random.Range(0, (_Colors.Length))];
    }

    public Color _random_color() {
        return _Colors[UnityEngine.Random.Range(0, (_Colors.Length))];
    }

    /// <summary>
    /// Stops the platform's timer and renames it away from "good" so taps no longer score on it.
    /// While a level is loading it isn't pooled, since _create_all_parent clears the pool.
    /// </summary>
    public void _resetgo(Transform _go) {
        //RESET TIME
        _go.GetComponent<_platform>()._stop_time();

        //RESET COLOR BACK
        _go.name = "Obj";

        if (!_loading_level)
        {
            _cubeslist.Add(_go.GetComponent<Transform>());
            _cubeslist_active.Remove(_go.GetComponent<Transform>());
        }
    }

    /// <summary>
    /// For example, _t 2 with 250 per touch adds 500.
    /// </summary>
    private void _add_score(int _t) {
        _score += (_t * _game_configuration._score_on_touch);
        GetComponent<_UI_Control>()._update_score(_score);
    }

    /// <summary>
    /// Setting _is_gameover blocks the jump in _move_player_to and any further targets. The score
    /// isn't reset, so each new threshold is compared with the running total.
    /// </summary>
    private void _load_new_level() {
        Debug.Log("LOAD NEW LEVEL!");
        _is_gameover = true;
        StopCoroutine(_crtr);
        _score_to_next_level += UnityEngine.Random.Range(_game_configuration._score_to_win_level, (_game_configuration._score_to_win_level * 2));
        _level++;
        _configure_level();
        _create_level(false);
        // Cancels the jump in progress, then jumps the player back to the reset position.
        StopCoroutine(_playermove);
        _playermove = _jump(_player_reset_po);
        StartCoroutine(_playermove);
    }

    /* Options Settings */
    public void _change_fx() {
        if (_fx)
        {
            _fx = false;
        } else {
            _fx = true;
        }
        GetComponent<_UI_Control>()._update_fx_button(_fx);
    }

    /// <summary>
    /// Finds the object named "_Theme" on every toggle and mutes or unmutes its AudioSource.
    /// </summary>
    public void _change_music() {
        if (_music)
        {
            _music = false;
            GameObject.Find("_Theme").GetComponent<AudioSource>().mute = true;
        }
        else
        {
            _music = true;
            GameObject.Find("_Theme").GetComponent<AudioSource>().mute = false;
        }
        GetComponent<_UI_Control>()._update_music_button(_music);
    }

    public void _click_sound()
    {
        // Sound index 0 plays on a good tap, 1 on a wrong tap and 2 on a click.
        if (_fx)
            _sounds[2].Play();
    }

    public void _close_game() {
        Application.Quit();
    }
}

/// <summary>
/// Serializable, so it can be edited in the Inspector and deep-copied through JsonUtility.
/// </summary>
[Serializable]
public class _gameconfig {

    public _lines _platforms_time;
    public _lines _level_color;

    [Header("Design")]
    public _lines _vertical_lines;
    public _lines _horizontal_lines;

    [Header("Colors")]
    public Color[] _color_list;

    [Header("Configure Game")]
    [Header("Game")]
    public int _attemps = 3;
    public int _score_on_touch = 250;
    public float _time_to_create_new_platform = 5f;
    public int _score_to_win_level = 5000;
}

/// <summary>
/// Each pair is read through the integer Random.Range, so _maximum is excluded unless it equals
/// _minimum.
/// </summary>
[Serializable]
public class _lines {
    public int _minimum;
    public int _maximum;
}
