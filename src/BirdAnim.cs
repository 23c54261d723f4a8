using UnityEngine;
using DG.Tweening;

/// <summary>
/// Drifting bird on the XZ ground plane, standing beside CloudAni as BirdAnimNew stands beside
/// CloudAniNew: it starts just past an edge, heads back across the camera area and flies straight
/// until the controller recycles or extends it.
/// </summary>
public class BirdAnim : MonoBehaviour
{
    private CloudBirdAniControl m_control;

    private Vector2 m_area;
    private Vector3 m_end_point;
    private Vector3 m_speed;
    private float m_size;

    private int m_move_speed;

    public void Init(CloudBirdAniControl ctl, Vector2 area, float size, int move_speed)
    {
        m_control = ctl;
        m_area = area;
        m_size = size;
        m_move_speed = move_speed;
    }

    public void BirdRandomMove(Vector3 center_pos)
    {
        TweenAlpha.Begin(gameObject, 0.5f, 1f);
        transform.localScale = Vector3.one * m_size;

        // Spawns 10 units past a random edge; the depth extent is scaled by 1.414 as in CloudAni,
        // matching CloudBirdAniControl.CheckInArea.
        Vector3 pos = new Vector3();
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
                pos.z = center_pos.z - (m_area.y * 1.414f / 2 + 10);
                break;
            case 3:
                pos.x = center_pos.x + Random.Range(-m_area.x / 2, m_area.x / 2);
                pos.z = center_pos.z + (m_area.y * 1.414f / 2 + 10);
                break;
        }
        pos.y = 0;
        transform.localPosition = pos;

        // A heading back toward the centre from the spawn's quadrant, as CloudAni picks it.
        int degree;
        if (pos.x > center_pos.x)
        {
            degree = pos.z > center_pos.z ? Random.Range(-150, -120) : Random.Range(120, 150);
        }
        else
        {
            degree = pos.z > center_pos.z ? Random.Range(-60, -30) : Random.Range(30, 60);
        }
        Vector3 direction = new Vector3(Mathf.Cos(Mathf.Deg2Rad * degree), 0, Mathf.Sin(Mathf.Deg2Rad * degree));
        // Faces the heading (a Y rotation turns forward, +z, toward it).
        transform.localRotation = Quaternion.Euler(new Vector3(0, 90 - degree, 0));

        // The bird speed factor of BirdAnimNew.
        m_speed = Random.Range(1.2f, 1.5f) * m_move_speed * direction;
        m_end_point = pos;
        ExtendMoveTime();
    }

    /// <summary>
    /// Flies on along the same velocity for another 10 to 20 seconds.
    /// </summary>
    public void ExtendMoveTime()
    {
        int moveTime = Random.Range(10, 21);
        m_end_point = m_end_point + m_speed * moveTime;

        transform.DOKill(false);
        transform.DOLocalMove(m_end_point, moveTime).SetEase(Ease.Linear).OnComplete(DestoryItem);
    }

    private void DestoryItem()
    {
        m_control.DestoryItem(transform);
    }
}
