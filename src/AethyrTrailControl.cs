/*
 * Flies the object along a quadratic Bezier arc from its spawn position to flyto. It then sets the
 * toggle animator's "On" flag, spawns an optional burst at the target, and tells the board
 * collection ended, either at once or when the burst's deleter fires; flyto must be set before
 * Start fixes the curve.
 */
using UnityEngine;

public class AethyrTrailControl : MonoBehaviour {
    Vector2 control, start;

    [System.NonSerialized]
    public Vector2 flyto;
    private float time = 0;

    public Animator toggleAnim;
    public GameObject burstObject;

    public float speed = 1;

    void Start()
    {
        start = transform.position;
        Vector2 path = (Vector2)transform.position - flyto;
        Vector2 inverse = (Vector2)Vector3.Cross(path, Vector3.forward);
        inverse.Normalize();
        float height = path.magnitude / 2;
        // The control point sits half the path length off the midpoint, perpendicular to the path;
        // start (0,0), flyto (4,0) gives control (2,-2).
        control = (start + flyto) / 2 - height * inverse;

        var ps = GetComponent<ParticleSystem>();
        ps.Play();
    }

    void Update()
    {
        if (time < 1)
        {
            transform.position = Bezier2(start, control, flyto, time);

            // t goes from 0 to 1 in 1/speed seconds.
            time += Time.deltaTime * speed;
        }
        else
        {
            if(toggleAnim)
            {
                toggleAnim.SetBool("On", true);
            }

            if(burstObject)
            {
                var burst = Instantiate(burstObject);
                burst.transform.position = flyto;
                burst.GetComponent<ParticleDeleter>().OnDestroy.AddListener(BoardController.BOARD.OnCollectEnd);
            }
            else
            {
                BoardController.BOARD.OnCollectEnd();
            }
            Destroy(gameObject);
        }
    }

    public static Vector2 Bezier2(Vector2 s, Vector2 p, Vector2 e, float t)
    {
        float r = 1f - t;
        return r * r * s + 2f * r * t * p + t * t * e;
    }
}
