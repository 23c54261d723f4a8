/*
 * Runs the same cloud movement as the ground-plane version, but in the x/y plane with z fixed at
 * 0, for CloudBirdAniControlNew. CloudRandomMove sets a random sprite and size and spawns the
 * cloud 10 units outside a random edge of the area around a centre. It then tweens the cloud
 * linearly at an angle from one of four bands. Each finished leg goes to the controller, which
 * either calls ExtendMoveTime to continue at the same velocity or returns the cloud. Init must run
 * first.
 */
using UnityEngine;
using DG.Tweening;
using libx;

public class CloudAniNew : MonoBehaviour
{
    private CloudBirdAniControlNew m_control;

    /// <summary>
    ///摄像机屏幕投影在地面上区域的大小宽高
    /// </summary>
    private Vector2 m_area;
    /// <summary>
    /// 起始点
    /// </summary>
    private Vector3 m_start_point;
    /// <summary>
    /// 结束点
    /// </summary>
    private Vector3 m_end_point;
    /// <summary>
    /// 速度
    /// </summary>
    private Vector3 m_speed;

    private float m_size;

    private TransContainer m_ui_container;
    private int m_move_speed;
    private string m_asset_path = "animation/CloudImg/";
    private string m_cloud_prename = "7_97_";

    /// <summary>
    /// 设置区域大小
    /// </summary>
    /// <param name="area">摄像机投影的大小.</param>
    public void Init(CloudBirdAniControlNew ctl, Vector2 area, float size, int move_speed)
    {
        m_control = ctl;
        m_area = area;
        m_size = size;
        m_move_speed = move_speed;
        m_ui_container = new TransContainer(transform);
    }

    /// <summary>
    /// 云初始位置
    /// </summary>
    /// <param name="center_pos">Cloud buff center position.</param>
    public void CloudRandomMove(Vector3 center_pos)
    {
        TweenAlpha.Begin(gameObject, 0.5f, 0.8f);

        // The int Range excludes 5, so sprite indices 0 to 4 are used.
        int sprite_idx = Random.Range(0, 5);
        m_ui_container[transform].sortingLayerID = 4;
        Transform master = m_ui_container[transform]["CloudSpriteRender"].transform;
        master.localScale = new Vector3(m_size, m_size, 1);
        SpriteRenderer sprite = master.GetComponent<SpriteRenderer>();
        Sprite spri = Resources.Load(m_asset_path + m_cloud_prename + sprite_idx, typeof(Sprite)) as Sprite;
        sprite.sprite = spri;
        

        Vector3 pos = new Vector3();

        // There is no 1.414 scaling here, matching this controller's CheckInArea. Example: with
        // area (100, 60) and centre (0, 0), case 3 puts y at 40 and x anywhere from -50 to 50.
        switch (Random.Range(0, 4))
        {
            case 0:
                pos.x = center_pos.x - (m_area.x / 2 + 10);
                pos.y = center_pos.y + Random.Range(-m_area.y / 2, m_area.y / 2);
                break;
            case 1:
                pos.x = center_pos.x + (m_area.x / 2 + 10);
                pos.y = center_pos.y + Random.Range(-m_area.y / 2, m_area.y / 2);
                break;
            case 2:
                pos.x = center_pos.x + Random.Range(-m_area.x / 2, m_area.x / 2);
                pos.y = center_pos.y - (m_area.y / 2 + 10);
                break;
            case 3:
                pos.x = center_pos.x + Random.Range(-m_area.x / 2, m_area.x / 2);
                pos.y = center_pos.y + (m_area.y / 2 + 10);
                break;
        }
        pos.z = 0;
        transform.localPosition = pos;

        // Four 60-degree bands, one per quadrant, each at least 15 degrees from the axes. The int
        // Range excludes angleMax, so band 0 covers -165 to -106 and band 2 covers 15 to 74.
        int directionIndex = Random.Range(0, 4);
        int angleMin = -165;
        int angleMax = -105;
        if (directionIndex == 1)
        {
            angleMin = -75;
            angleMax = -15;
        }
        if (directionIndex == 2)
        {
            angleMin = 15;
            angleMax = 75;
        }
        if (directionIndex == 3)
        {
            angleMin = 105;
            angleMax = 165;
        }
        // The band does not depend on the spawn edge. A cloud heading away from the area ends its
        // first leg outside the box, and the controller then returns it.
        int moveAngle = Random.Range(angleMin, angleMax);
        
        Vector3 direction = new Vector3(Mathf.Cos(Mathf.Deg2Rad * moveAngle), Mathf.Sin(Mathf.Deg2Rad * moveAngle),0);
        // Example: move_speed 10, factor 1.0, angle 45 and 12 s give a leg of about (84.9, 84.9).
        m_speed = Random.Range(0.7f, 1.5f) * m_move_speed * direction;
        int moveTime = Random.Range(10, 21);
        m_start_point = pos;
        m_end_point = pos + m_speed * moveTime;
        // Killing without completing means an interrupted leg never calls the controller.
        transform.DOKill(false);
        transform.DOLocalMove(m_end_point, moveTime).SetEase(Ease.Linear).OnComplete(DestoryItem);
    }
    /// <summary>
    /// 延长移动时间
    /// </summary>
    public void ExtendMoveTime()
    {
        // Continues from the last planned end point, not the live position, at the same velocity.
        int moveTime = Random.Range(10, 21);
        m_start_point = m_end_point;
        m_end_point = m_start_point + m_speed * moveTime;
        transform.DOKill(false);
        transform.DOLocalMove(m_end_point, moveTime).SetEase(Ease.Linear).OnComplete(DestoryItem);
    }
    /// <summary>
    /// 销毁item
    /// </summary>
    private void DestoryItem()
    {
        m_control.DestoryItem(transform);
    }
    
}
