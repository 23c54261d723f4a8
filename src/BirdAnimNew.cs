/*
 * Moves one bird across a 2D area in the x/y plane. BirdRandomMove places it just outside a random
 * edge of the area around a given centre and picks one of four diagonal headings. It then swaps in
 * the bird prefab that matches the heading, turns the bird to face it, and tweens it in a straight
 * line. When a leg ends, the bird reports to the controller stored by Init. The controller either
 * returns it or calls ExtendMoveTime, which keeps the same velocity from the previous end point.
 * Init must run first, because it stores the controller and creates the container.
 */
using UnityEngine;
using DG.Tweening;
using libx;

public class BirdAnimNew : MonoBehaviour
{
    private TransContainer m_ui_container; 
    private string m_asset_path = "animation/";

    private CloudBirdAniControlNew m_control;

    private Vector2 m_area;
    private Vector3 m_start_point;
    private Vector3 m_end_point;
    private Vector3 m_speed;
    private float m_size;

    private int m_move_speed;

    /// <summary>
    /// Name of the prefab now attached as the animation child. It starts empty, so the first
    /// BirdRandomMove always loads a prefab, and later calls reload only when the heading needs the
    /// other one.
    /// </summary>
    private string last_prefab_name = string.Empty;
    private string bird_animation_name = "MapBird";
    /// <summary>
    /// Headings in degrees: one 30-degree diagonal per quadrant.
    /// </summary>
    private int[] degree_array = new int[] { 30, -30, 150, -150 };

    public void Init(CloudBirdAniControlNew ctl, Vector2 area, float size, int move_speed)
    {
        m_control = ctl;
        m_area = area;
        m_size = size;
        m_move_speed = move_speed;
        m_ui_container = new TransContainer(transform);
    }

    public void BirdRandomMove(Vector3 center_pos)
    {
        TweenAlpha.Begin(gameObject, 0.5f, 1f);
        transform.localScale = Vector3.one*m_size;
        
        Vector3 pos = new Vector3();

        // Spawns 10 units beyond one of the four edges. Example: with area (100, 60) and centre
        // (0, 0), case 0 gives x = -60 and y anywhere from -30 to 30.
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

        // The heading is chosen without regard to the spawn edge.
        var degree_idx = Random.Range(0, 4);
        int move_degree = degree_array[degree_idx];
        Vector3 direction = new Vector3(Mathf.Cos(Mathf.Deg2Rad*move_degree), Mathf.Sin(Mathf.Deg2Rad*move_degree),0);

        string prefab_name;
        // Headings -30 and -150 use MapBirdNew1, while 30 and 150 use MapBirdNew.
        if (move_degree <= 0 || move_degree == 180)
        {
            prefab_name = "MapBirdNew1";    
        }
        else
        {
            prefab_name = "MapBirdNew";
        }
        // Headings 30 and -150 get a 180-degree turn around Y, while 150 and -30 keep zero
        // rotation.
        if (move_degree >= 90)
        {
            transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        else if(move_degree > 0 && move_degree < 90)
        {
            transform.localRotation = Quaternion.Euler(new Vector3(0,180,0));
        }
        else if (move_degree > -90 && move_degree <= 0)
        {
            transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        else
        {
            transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
        }

        // The old child is destroyed before the load. If the load then fails, the method returns
        // with no animation child and no tween started.
        if (last_prefab_name != prefab_name)
        {
            Destroy(m_ui_container[bird_animation_name].gameObject);
            GameObject bird_obj = ResourceManager.LoadInstantiate(m_asset_path + prefab_name);
            if (bird_obj == null)
            {
                Debuger.LogError("[bird_obj not exist]: " + bird_obj);
                return;
            }
            m_ui_container[bird_obj].layer = gameObject.layer;
            m_ui_container[bird_obj].gameObject.name = bird_animation_name;
            m_ui_container[bird_obj].parent = transform;
            m_ui_container[bird_obj].transform.localScale = Vector3.one;
            last_prefab_name = prefab_name;   
        }
        m_ui_container[transform].sortingLayerID = 3;

        // Velocity is the unit heading times a factor from 1.2 to 1.5 times m_move_speed. The int
        // Random.Range excludes 21, so legs last 10 to 20 seconds. Example: move_speed 10, factor
        // 1.3 and 15 s give a 195-unit leg.
        m_speed = Random.Range(1.2f, 1.5f) * m_move_speed * direction;
        int moveTime = Random.Range(10, 21);
        m_start_point = pos;
        m_end_point = pos + m_speed * moveTime;

        // Killing without completing stops a running leg without firing its OnComplete, so an
        // interrupted leg never calls the controller.
        transform.DOKill(false);
        transform.DOLocalMove(m_end_point, moveTime).SetEase(Ease.Linear).OnComplete(DestoryItem);
    }


    public void ExtendMoveTime()
    {
        // The next leg starts from the last planned end point rather than the live position, and
        // keeps the same velocity, so the bird stays on one straight line.
        int moveTime = Random.Range(10, 21);
        m_start_point = m_end_point;
        m_end_point = m_start_point + m_speed * moveTime;

        transform.DOKill(false);
        transform.DOLocalMove(m_end_point, moveTime).SetEase(Ease.Linear).OnComplete(DestoryItem);
    }
    /// <summary>
    /// Runs from the tween's OnComplete; the controller decides whether to extend or return this
    /// item.
    /// </summary>
    private void DestoryItem()
    {
        m_control.DestoryItem(transform);
    }
}
