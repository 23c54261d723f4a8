/*
 * Moves one cloud across the ground plane (x/z, with y fixed at 0) for CloudBirdAniControl.
 * CloudRandomMove picks one of five cloud sprites and places the cloud just outside a random edge
 * of the area around a centre. It then sends the cloud on a linear tween heading back across the
 * area. When a leg ends, the controller's DestoryItem either calls ExtendMoveTime, which keeps the
 * same velocity from the previous end point, or returns the cloud. Init must run first to store
 * the controller, area, size and speed.
 */
using UnityEngine;
using DG.Tweening;
using libx;

public class CloudAni : MonoBehaviour
{
    private CloudBirdAniControl m_control;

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
    public void Init(CloudBirdAniControl ctl, Vector2 area, float size, int move_speed)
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

        // The int Range excludes 5, so sprite indices 0 to 4 are appended to the path prefix.
        int sprite_idx = Random.Range(0, 5);
        m_ui_container[transform].sortingLayerID = 4;
        // Only the CloudSpriteRender child is scaled, and its z scale stays 1.
        Transform master = m_ui_container[transform]["CloudSpriteRender"].transform;
        master.localScale = new Vector3(m_size, m_size, 1);
        SpriteRenderer sprite = master.GetComponent<SpriteRenderer>();
        Sprite spri = Resources.Load(m_asset_path + m_cloud_prename + sprite_idx, typeof(Sprite)) as Sprite;
        sprite.sprite = spri;
        

        Vector3 pos = new Vector3();

        // Left and right edges sit half the width plus 10 from the centre. Front and back edges
        // use the height scaled by 1.414, matching the z bounds of the controller's CheckInArea.
        // Example: with area (100, 60), case 2 gives z = -(42.42 + 10) = -52.42.
        switch (Random.Range(0, 4))
        {
            case 0:
                pos.x = center_pos.x - (m_area.x / 2 + 10);
                pos.z = center_pos.z + Random.Range(-m_area.y / 2, m_area.y / 2);
                break;
            case 1:
                pos.x = center_pos.x + (m_area.x / 2 + 10);
                pos.z = center_pos.z + Random.Range(-m_area.y / 2, m_area.y / 2);
                break;
            case 2:
                pos.x = center_pos.x + Random.Range(-m_area.x / 2, m_area.x / 2);
                pos.z = center_pos.z - (m_area.y*1.414f / 2 + 10);
                break;
            case 3:
                pos.x = center_pos.x + Random.Range(-m_area.x / 2, m_area.x / 2);
                pos.z = center_pos.z + (m_area.y*1.414f / 2 + 10);
                break;
        }
        pos.y = 0;
        transform.localPosition = pos;
        // The spawn point's offset from the centre picks the heading quadrant, so the cloud
        // travels toward the far side. Example: a spawn with dir_x > 0 and dir_z <= 0 gets 120 to
        // 149 degrees, whose cosine is negative and sine positive, so it moves toward -x and +z.
        float dir_x = pos.x - center_pos.x;
        float dir_z = pos.z - center_pos.z;
        int controlDegree = 0;
        if (dir_x > 0 && dir_z > 0)
        {
            controlDegree = Random.Range(-120,-150);  
        }
        else if (dir_x > 0 && dir_z <= 0)
        {
            controlDegree = Random.Range(120,150);
        }
        else if (dir_x <= 0 && dir_z > 0)
        {
            controlDegree = Random.Range(-30,-60);
        }
        else
        {
            controlDegree = Random.Range(30,60);
        }
        
        Vector3 direction = new Vector3(Mathf.Cos(Mathf.Deg2Rad * controlDegree),0, Mathf.Sin(Mathf.Deg2Rad * controlDegree));
        // The speed factor is 0.7 to 1.5 times m_move_speed along the unit direction, and legs
        // last 10 to 20 seconds.
        m_speed = Random.Range(0.7f, 1.5f) * m_move_speed * direction;
        int moveTime = Random.Range(10, 21);
        m_start_point = pos;
        m_end_point = pos + m_speed * moveTime;
        // Killing without completing keeps an interrupted leg from reporting to the controller.
        transform.DOKill(false);
        transform.DOLocalMove(m_end_point, moveTime).SetEase(Ease.Linear).OnComplete(DestoryItem);
    }
	/// <summary>
	/// 延长移动时间
	/// </summary>
	public void ExtendMoveTime()
    {
        // The next leg starts at the previous planned end point and keeps the same velocity, so
        // the cloud continues in a straight line.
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
        // Runs from the tween's OnComplete; the controller then extends or returns this cloud.
        m_control.DestoryItem(transform);
    }
	
}
