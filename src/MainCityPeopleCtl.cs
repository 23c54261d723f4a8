/*
 * Runs a wandering main-city character. Walk() plays a Show clip, then Update drives a timed state
 * machine of Idle, Walk, SignAction and click-feedback states, tweening the model with DOTween
 * along navigation points. Each leg picks one of eight facings, served by five directional clips
 * plus a 180° Y flip. When a route's last point is reached, pathFinder supplies the next one. Once
 * enough states have been entered, walks become untimed, and reaching the end of a route the
 * finder flags ends the walk. Disappear then plays, and the object is parked, disabled and passed
 * to the end listener.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using LuaFramework;

using DG.Tweening;

/**
这是主城巡游角色控制脚本
功能是巡游。主要需要给自己设定一组他的巡游节点states，然后后让他随机选取节点巡游游戏巡游主要是两组状态idle，和walk。
随机选择跑步。当开始走起来的时候，选定状态点并且使用DOTween来移动过去。
当他们碰到的时候再随机选取站起来。

有一个行走路线和一个完全走到一个地方就消失的功能
*/
public class MainCityPeopleCtl : MonoBehaviour
{
    //动作常量
    const string WALK_ANIM_NAME = "Walk";
    const string IDLE_ANIM_NAME = "Idle";
    /// <summary>
    /// Any controller clip whose name contains Sign or Feedback sets that state's duration;
    /// Feedback is also the exact clip played on a click.
    /// </summary>
    const string SIGN_ANIM_NAME = "Sign";
    const string CLICK_ACTION_ANIM_NAME = "Feedback";

    /// <summary>
    /// Divides each leg's tween duration, so doubling it halves the travel time; see Move.
    /// </summary>
    float m_speed = 1; //移动速度
    float m_sign_action_time_limit;
    float m_click_action_time_limit;
    /// <summary>
    /// Seconds a Walk state lasts before a new state is drawn; ignored once rounds are over.
    /// </summary>
    float m_walk_time_limit = 10; //走路的时间长度
    float m_stay_time = 4;  //在idle的时间长度
    float m_stay_time_after_sign_action = 2;//手榴弹出来之后的 停留时间
    float m_stay_time_before_sign_action = 0.1f;//手榴弹开始做的时候的 停留时间

    /// <summary>
    /// Counted state entries (Idle, Walk or SignAction started through BeginState) after which
    /// random choices stop and only untimed walking remains.
    /// </summary>
    int m_round = 4;//4圈
    /// <summary>
    /// How many times SignAction plays back to back before a new state is drawn.
    /// </summary>
    int m_sign_action_count = 1;   //举手榴弹的次数  

    WalkState m_state = WalkState.Idle;  //当前状态

    Tweener m_moving_tweener;            //move的时候使用的Tweener

    /// <summary>
    /// Reset by every SetState; the first Walk frame after that starts the tween and sets it.
    /// </summary>
    bool m_has_in_real_walk = false;
    /// <summary>
    /// Set once current_round_count reaches round; only BeginTerminate clears it.
    /// </summary>
    bool m_has_over_round = false;

    /// <summary>
    /// Facing sector 1 to 8 from CheckDirection; its initial 0 falls into SetAnimation's last
    /// branch, like 8.
    /// </summary>
    protected int m_tran_direction;

    /// <summary>
    /// A target closer than this (in local units, z included) counts as reached on the next Walk
    /// frame.
    /// </summary>
    const float CHANGE_NAV_POINT_THRESHOLD = 1; //配置坐标过近时会有问题

    /// <summary>
    /// The integer values 1 to 5 are appended to clip names, e.g. third in the Walk state gives
    /// "Walk_3".
    /// </summary>
    public enum ACTION_DIRECTION
    {
        first = 1,
        second,
        third,
        fourth,
        fifth,
    }

    /// <summary>
    /// While either flag is set, Update only watches the Show or Disappear clip and runs no walking
    /// states.
    /// </summary>
    private bool is_showing = false;
    private bool is_disappearing = false;

    private Transform m_model_trans;
    private Animator m_model_animator;  //动作
    /// <summary>
    /// Set by SetEndListener and invoked by BeginTerminate without a null check, so it must be set
    /// before a walk can finish.
    /// </summary>
    private Action<int, MainCityPeopleCtl> m_callback;

    public Transform modelTrans
    {
        get
        {
            return m_model_trans;
        }
        set
        {
            // Clip lengths come from the first Animator under the assigned model, inactive objects
            // included.
            m_model_trans = value;
            m_model_animator = Util.GetOneWidget<Animator>(m_model_trans);
            AnimationClip[] clips = m_model_animator.runtimeAnimatorController.animationClips;
            // Later matching clips overwrite earlier ones, so with two Sign clips of 1.5 and 2.5
            // seconds the one listed last wins.
            for (int i = 0; i < clips.Length; ++i)
            {
                if (clips[i].name.Contains(SIGN_ANIM_NAME))
                {
                    m_sign_action_time_limit = clips[i].length;
                }
                else if (clips[i].name.Contains(CLICK_ACTION_ANIM_NAME))
                {
                    m_click_action_time_limit = clips[i].length;
                }
            }

            //保护性除0
            if (m_sign_action_time_limit == 0)
            {
                // These fields are never reset, so the 2-second default applies only while no
                // matching clip with a nonzero length has been seen.
                m_sign_action_time_limit = 2;
            }

            if (m_click_action_time_limit == 0)
            {
                m_click_action_time_limit = 2;
            }
        }
    }

    /// <summary>
    /// 目标路点,应当有不少于2个路点,否则直接飞行完毕.
    /// </summary>
    private Vector3[] m_nav_point_list;

    public int scene_id = 0; //场景id 后面回调回去判断是哪个场景回收回去合适
    public int path_end_point_idx = 0;//到达尾部index
    public int last_path_start_point_idx = 0;//开始的位置index
    public PathFinder pathFinder;//路径代理.寻找路线代理
    public string sound_name;//声音播放的名字
    private float current_state_start_time;
    private float current_state_limit_time;

    private int current_round_count = 0;//走过的圈数
    private int current_sign_action_count = 0;//执行了几次榴弹action

    private bool find_build_path = false;//是否寻找了回家的路，寻找了就会死了。
                                         //主城AI
    public Vector3[] navPointList
    {
        get
        {
            return m_nav_point_list;
        }
        set
        {
            // A null or single-point list is ignored and the previous route is kept; only the
            // segment index is reset to 0.
            if (value == null || value.Length <= 1)
            {
                m_from_nav_point_index = 0;
                return;
            }

            // Assigning a route neither moves the model nor picks a segment; Relocate does both.
            if (m_nav_point_list != value)
            {
                m_nav_point_list = value;
            }

        }
    }

    /// <summary>
    /// 当前行动路段点
    /// </summary>
    private Vector3 m_from_nav_point;
    /// <summary>
    /// End point of the current leg, which Move tweens toward and Update measures arrival against.
    /// </summary>
    private Vector3 m_to_nav_point;
    /// <summary>
    /// Index in m_nav_point_list of the current leg's start point; the target is always the next
    /// index.
    /// </summary>
    private int m_from_nav_point_index;
    
    public float speed
    {
        get { return m_speed; }
        set { m_speed = value; }
    }

    public float walk_time_limit
    {
        get { return m_walk_time_limit; }
        set { m_walk_time_limit = value; }
    }

    public float stay_time
    {
        get { return m_stay_time; }
        set { m_stay_time = value; }
    }

    public float stay_time_after_sign_action
    {
        get { return m_stay_time_after_sign_action; }
        set { m_stay_time_after_sign_action = value; }
    }

    public int round
    {
        get { return m_round; }
        set { m_round = value; }
    }

    public int sign_action_count
    {
        get { return m_sign_action_count; }
        set { m_sign_action_count = value; }
    }

    AnimatorStateInfo stateInfo;

    void Update()
    {
        // Without a model or a route of at least two points, the walker goes straight into
        // Disappear.
        if (m_model_trans == null || m_nav_point_list == null || m_nav_point_list.Length <= 1)
        {
            Terminate();
            return;
        }

        if (is_showing)
        {
            // Walking starts in this same frame once the Show clip has ended or reached 95% of its
            // normalized time.
            stateInfo = m_model_animator.GetCurrentAnimatorStateInfo(0);

            if (!stateInfo.IsName("Show"))
            {
                BeginWalk();
            }
            else
            {
                if (stateInfo.normalizedTime >= 0.95f)
                {
                    BeginWalk();
                }
                else
                {
                    return;
                }
            }
        }

        if (is_disappearing)
        {
            // Once Disappear has ended or reached 95%, BeginTerminate resets and parks the walker.
            stateInfo = m_model_animator.GetCurrentAnimatorStateInfo(0);

            if (!stateInfo.IsName("Disappear"))
            {
                BeginTerminate();
            }
            else
            {
                if (stateInfo.normalizedTime >= 0.95f)
                {
                    BeginTerminate();
                }
                else
                {
                    return;
                }

            }
            // Parked and handed back: the states below wait for the next round.
            return;
        }

        stateInfo = m_model_animator.GetCurrentAnimatorStateInfo(0);
        // An "Empty" animator state means no directional clip is playing, so the clip for the
        // current state and facing is replayed.
        if (stateInfo.IsName("Empty"))
        {
            SetAnimation(m_tran_direction);
        }

        // Checked before the switch, so the state drawn in this frame already sees the flag.
        if (current_round_count >= round)
        {
            m_has_over_round = true;
        }

        // Example: a state started at Time.time 12.0 with a limit of 4 expires from 16.0 on.
        bool is_time_limit = Time.time - current_state_start_time >= current_state_limit_time;

        switch (m_state)
        {
            case WalkState.Idle:
                // States without movement stop the tween each frame, so a click during a walk
                // freezes the model mid-leg.
                StopTweener();
                //待机状态 idle的时间到了就开始走
                if (is_time_limit)
                {
                    WalkState next_state = RandomGetNextState();
                    BeginState(next_state);
                }
                break;
            case WalkState.SignAction:
                StopTweener();
                //签到的ation达到限制
                if (is_time_limit)
                {
                    // With sign_action_count 2 and a 1.5-second clip, SignAction runs twice (3
                    // seconds) before a new draw, and each repeat counts a round through
                    // BeginState.
                    current_sign_action_count++;
                    if (current_sign_action_count >= sign_action_count)
                    {
                        current_sign_action_count = 0;
                        WalkState next_state = RandomGetNextState();
                        BeginState(next_state);
                    }
                    else
                    {
                        BeginState(WalkState.SignAction);
                    }
                }
                break;
            case WalkState.ClickAction:
                StopTweener();
                if (is_time_limit)
                {
                    // A click always returns to Walk, and that entry counts as a round.
                    BeginState(WalkState.Walk);
                }
                break;
            case WalkState.Walk:
                //当前为走路 
                if (is_time_limit)
                {
                    // The return skips movement this frame; if Walk is drawn again, the reset
                    // m_has_in_real_walk makes the next frame start a fresh tween.
                    WalkState next_state = RandomGetNextState();
                    BeginState(next_state);
                    return;
                }

                // The tween is created only on the first Walk frame; later frames just poll the
                // distance.
                if (!m_has_in_real_walk)
                {
                    Move();
                }
                m_has_in_real_walk = true;
                var distance = Vector3.Distance(m_model_trans.localPosition, m_to_nav_point);

                if (distance < CHANGE_NAV_POINT_THRESHOLD)
                {
                    // Advances to the next leg, fetching a new route when the last point is
                    // reached, then tweens toward the new target.
                    MoveToNextPoint();
                    // A route that ended in Terminate leaves the Disappear clip playing.
                    if (!is_disappearing)
                    {
                        Move();
                    }
                }
                break;
            default:
                break;
        }
    }

    WalkState RandomGetNextState()
    {
        // After the rounds are over only Walk is returned, and StartWalk then drops its time
        // limit.
        if (m_has_over_round)
        {
            return WalkState.Walk;
        }

        WalkState next_state = WalkState.Idle;

        // The integer Random.Range excludes its maximum, giving 1 to 9: 1-3 Idle, 4-6 Walk, 7-9
        // SignAction, a one-in-three chance each.
        var int_value = UnityEngine.Random.Range(1, 10);
        if (int_value < 4)
        {
            next_state = WalkState.Idle;
        }
        else if (int_value < 7)
        {
            next_state = WalkState.Walk;
        }
        else
        {
            next_state = WalkState.SignAction;
        }

        return next_state;
    }

    void BeginState(WalkState state)
    {
        // Idle, Walk and SignAction each add a round; ClickAction does not.
        switch (state)
        {
            case WalkState.Idle:
                current_round_count++;
                StartIdle();
                break;
            case WalkState.Walk:
                current_round_count++;
                StartWalk();
                break;
            case WalkState.SignAction:
                current_round_count++;
                StartSignAction();
                break;
            case WalkState.ClickAction:
                StartClickAction();
                break;
        }
    }

    void Move()
    {
        StopTweener();

        // The target's z is replaced so the duration uses planar distance; the tween itself still
        // moves to the target's own z.
        Vector3 look_target = m_to_nav_point;
        look_target.z = m_model_trans.localPosition.z;
        // Example: 500 units at speed 1 take 500 / 1 / 50 = 10 seconds; at speed 2 they take 5.
        float duration = Vector3.Distance(look_target, m_model_trans.localPosition) / m_speed / 50;

        m_moving_tweener = m_model_trans.DOLocalMove(m_to_nav_point, duration).OnUpdate(() =>
        {
            // Sort order is -floor(y): y 120.7 gives -120 and y -30.2 gives 31, so a lower y gets
            // a larger order.
            LYUI.SetSortOrder(m_model_trans,
            -1 * Mathf.FloorToInt(m_model_trans.localPosition.y));
        });

        m_moving_tweener.SetEase(Ease.Linear);
        m_moving_tweener.Play();

        // Facing is chosen from the current position toward the target after the tween starts,
        // which also replays the state clip.
        CheckDirection(m_to_nav_point);
    }

    public void SetEndListener(Action<int, MainCityPeopleCtl> callback)
    {
        m_callback = callback;
    }

    /// <summary>
    /// 开始走
    /// </summary>
    public void Walk()
    {
        // Only plays Show; Update, which runs only while the component is enabled, then calls
        // BeginWalk.
        is_showing = true;

        m_model_animator.Play("Show");
    }

    /// <summary>
    /// 强制结束行走
    /// </summary>
    public void Terminate()
    {
        // Update waits for Disappear to near its end, then calls BeginTerminate; no walking states
        // run meanwhile.
        is_disappearing = true;

        m_model_animator.Play("Disappear");
    }

    public void Relocate(int navPointIndex = 0)
    {
        // An index past the end of the route does nothing.
        if ((m_model_trans != null) &&
            (m_nav_point_list != null) &&
            m_nav_point_list.Length > navPointIndex)
        {
            Vector3 position = m_nav_point_list[navPointIndex];

            m_model_trans.localPosition = position;

            m_from_nav_point_index = navPointIndex;

            // Computes the leg from this point without advancing; if it is the route's last point,
            // CheckNewPath fetches the next route.
            MoveToNextPoint(false);
        }
    }

    private void StopTweener()
    {
        if (m_moving_tweener != null)
        {
            // Only a tween that is still playing is killed.
            if (m_moving_tweener.IsPlaying())
            {
                m_moving_tweener.Kill();
            }
        }
    }

    private void SetState(WalkState state)
    {
        // Cleared so the next Walk frame creates a new tween.
        m_has_in_real_walk = false;
        m_state = state;

        // A click plays the single Feedback clip; every other state reuses the last facing.
        if (m_state == WalkState.ClickAction)
        {
            m_model_animator.Play(CLICK_ACTION_ANIM_NAME);
        }
        else
        {
            SetAnimation(m_tran_direction);
        }
    }

    protected void CheckDirection(Vector3 look_target)
    {
        Vector3 delta_pos = look_target - m_model_trans.localPosition;

        // Atan2 gives -180 to 180 degrees, 0 along +x and 90 along +y; e.g. delta (1, 1) gives 45,
        // which is sector 2.
        var arctan = Mathf.Atan2(delta_pos.y, delta_pos.x) * Mathf.Rad2Deg;

        // Bounds are inclusive, so on a shared edge the earlier branch wins: exactly 67.5 degrees
        // gives 1.
        if (arctan >= 90 - 22.5 &&
            arctan <= 90 + 22.5)
        {
            m_tran_direction = 1;
        }
        else if (arctan >= 45 - 22.5 && arctan <= 45 + 22.5)
        {
            m_tran_direction = 2;
        }
        else if (arctan >= 0 - 22.5 && arctan <= 0 + 22.5)
        {
            m_tran_direction = 3;
        }
        else if (arctan >= -45 - 22.5 && arctan <= -45 + 22.5)
        {
            m_tran_direction = 4;
        }
        else if (arctan >= -90 - 22.5 && arctan <= -90 + 22.5)
        {
            m_tran_direction = 5;
        }
        else if (arctan >= -135 - 22.5 && arctan <= -135 + 22.5)
        {
            m_tran_direction = 6;
        }
        else if (arctan <= -180 + 22.5 || arctan >= +180 - 22.5)
        {
            m_tran_direction = 7;
        }
        else
        {
            // Only 112.5 to 157.5 degrees (toward -x, +y) reaches here; e.g. delta (-1, 1) gives
            // 135, which is 8.
            m_tran_direction = 8;
        }

        SetAnimation(m_tran_direction);
    }

    protected void SetAnimation(int tran_direction)
    {
        // Sectors 1 to 5 play their own clips unrotated; 6, 7 and 8 reuse the clips of 4, 3 and 2
        // turned 180 degrees about Y; any other value, such as 0, takes the last branch.
        if (tran_direction == 1)
        {
            m_model_animator.Play(GetAnimationPrefix(ACTION_DIRECTION.first));
            m_model_trans.localEulerAngles = new Vector3(0, 0, 0);
        }
        else if (tran_direction == 2)
        {
            m_model_animator.Play(GetAnimationPrefix(ACTION_DIRECTION.second));
            m_model_trans.localEulerAngles = new Vector3(0, 0, 0);
        }
        else if (tran_direction == 3)
        {
            m_model_animator.Play(GetAnimationPrefix(ACTION_DIRECTION.third));
            m_model_trans.localEulerAngles = new Vector3(0, 0, 0);
        }
        else if (tran_direction == 4)
        {
            m_model_animator.Play(GetAnimationPrefix(ACTION_DIRECTION.fourth));
            m_model_trans.localEulerAngles = new Vector3(0, 0, 0);
        }
        else if (tran_direction == 5)
        {
            m_model_animator.Play(GetAnimationPrefix(ACTION_DIRECTION.fifth));
            m_model_trans.localEulerAngles = new Vector3(0, 0, 0);
        }
        else if (tran_direction == 6)
        {
            m_model_animator.Play(GetAnimationPrefix(ACTION_DIRECTION.fourth));
            m_model_trans.localEulerAngles = new Vector3(0, 180, 0);
        }
        else if (tran_direction == 7)
        {
            m_model_animator.Play(GetAnimationPrefix(ACTION_DIRECTION.third));
            m_model_trans.localEulerAngles = new Vector3(0, 180, 0);
        }
        else
        {
            m_model_animator.Play(GetAnimationPrefix(ACTION_DIRECTION.second));
            m_model_trans.localEulerAngles = new Vector3(0, 180, 0);
        }

        m_model_animator.enabled = true;
    }

    private string GetAnimationPrefix(ACTION_DIRECTION direction)
    {
        // ClickAction, or any state not listed, gets "Idle_0".
        string animation_prefix = "Idle_0";

        switch (m_state)
        {
            case WalkState.Idle:
                animation_prefix = "Idle_" + (int)direction;
                break;
            case WalkState.SignAction:
                animation_prefix = "Sign_" + (int)direction;//设置动画;
                break;
            case WalkState.Walk:
                animation_prefix = "Walk_" + (int)direction;
                break;
            default:
                break;
        }

        return animation_prefix;
    }

    private void StartWalk()
    {
        current_state_start_time = Time.time;
        // After the rounds are over the limit is int.MaxValue, so the walk ends only when its
        // route does.
        current_state_limit_time = m_has_over_round ? int.MaxValue : walk_time_limit;//走完回家需要的时间
        SetState(WalkState.Walk);
    }

    private void StartIdle()
    {
        current_state_limit_time = m_stay_time;
        current_state_start_time = Time.time;
        SetState(WalkState.Idle);
    }

    public void ClickAction()
    {
        // Clicks during feedback are ignored and restart neither the clip nor the sound.
        if (m_state == WalkState.ClickAction)
        {
            return;
        }

        SoundManager.Play(sound_name, true, false, 0);

        // This bypasses BeginState, so clicks never add rounds.
        StartClickAction();
    }

    private void StartSignAction()
    {
        current_state_limit_time = m_sign_action_time_limit;
        current_state_start_time = Time.time;
        SetState(WalkState.SignAction);
    }

    //点击动作
    private void StartClickAction()
    {
        current_state_limit_time = m_click_action_time_limit;
        current_state_start_time = Time.time;
        SetState(WalkState.ClickAction);
    }

    private void MoveToNextPoint(bool update_from_index = true)
    {
        if (update_from_index)
        {
            // Arrival in Update advances the index; Relocate passes false to stay on its chosen
            // point.
            m_from_nav_point_index++;
        }

        // Read before CheckNewPath can swap routes, so at the last point it is the old route's
        // end.
        m_from_nav_point = m_nav_point_list[m_from_nav_point_index];

        CheckNewPath();

        // After a swap the index is 0, so the target is the new route's second point.
        m_to_nav_point = m_nav_point_list[m_from_nav_point_index + 1];
    }
    //检查是否到达末尾，然后更改寻路路线回家
    void CheckNewPath()
    {
        // Kept so a route with fewer than two points can be rolled back below.
        Vector3[] last_nav_point_list = m_nav_point_list;
        //后往前走。
        if (m_from_nav_point_index + 1 >= m_nav_point_list.Length)
        {
            // This branch runs only when the leg would start at the route's last point.
            m_from_nav_point_index = 0;
            // The route just finished was flagged by the finder on the previous fetch, so the walk
            // ends here.
            if (find_build_path)//没有转圈了已经结束了。
            {
                Terminate();
                return;
            }

            if (m_has_over_round)//转完了回家
            {
                int result;
                bool is_build_path;
                // The instance id is the same one BeginTerminate passes to RemoveObjOccupyPath;
                // the old end index becomes the next start and the returned index the new end.
                m_nav_point_list = pathFinder.GetPathList(GetInstanceID(),
                path_end_point_idx, last_path_start_point_idx, true, out is_build_path, out result).ToArray();
                // Only this fetch, made after the rounds are over, can set find_build_path to
                // true.
                find_build_path = is_build_path;
                last_path_start_point_idx = path_end_point_idx;
                path_end_point_idx = result;

            }
            else//没有转完继续
            {
                int result;
                bool is_build_path;
                m_nav_point_list = pathFinder.GetPathList(GetInstanceID(),
                path_end_point_idx, last_path_start_point_idx, false, out is_build_path, out result).ToArray();
                find_build_path = false;
                last_path_start_point_idx = path_end_point_idx;
                path_end_point_idx = result;
            }

        }

        //数据有问题直接跳到Terminate; the finished route is kept so Update can play Disappear on it.
        if (m_nav_point_list.Length <= 1)
        {
            m_nav_point_list = last_nav_point_list;
            Terminate();
            return;
        }
    }

    void BeginWalk()
    {
        // Cleared first so later frames skip the Show wait.
        is_showing = false;

        StartWalk();
        Move();
    }

    /// <summary>
    /// Terminate最后调用.
    /// 此方法不再向lua发送消息
    /// 防止循环递归.
    /// </summary>
    void BeginTerminate()
    {
        StopTweener();
        m_state = WalkState.Idle;

        current_state_start_time = 0;
        current_state_limit_time = 0;

        current_sign_action_count = 0;
        current_round_count = 0;

        find_build_path = false;
        m_has_over_round = false;
        is_disappearing = false;
        is_showing = false;

        // Releases the path claim made under the same instance id as GetPathList.
        pathFinder.RemoveObjOccupyPath(GetInstanceID());

        // Parks the object far below the scene before disabling it.
        this.transform.localPosition = new Vector3(0, -50000, 0);

        // Disabling stops Update until the owner enables the component again.
        this.enabled = false;

        // Called last, so the listener receives a walker that is already reset, parked and
        // disabled.
        m_callback(scene_id, this);
    }

    /// <summary>
    /// Walk starts at 1, so the default value 0 is not a valid state.
    /// </summary>
    enum WalkState
    {
        Walk = 1,
        Idle,
        SignAction,
        ClickAction,
    }
}
