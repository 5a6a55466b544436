/*
 * Each frame, moves the object toward a target point, turns it to face the target on the
 * horizontal plane, and calls overridable hooks at start, after each step and on arrival. By
 * default, arriving or losing the target destroys the object. CachedTransform must be assigned
 * before Update runs.
 */
using UnityEngine;

public class MoveToTarget : MonoBehaviour
{
    #region Properties
    public Transform Target;
    public Transform CachedTransform;
    public Vector3 RotationalOffset;
    public Vector3 PositionalOffset;
    #endregion

    #region Single Values
    public float Speed = 1.0f;
    #endregion

    void Start ()
    {
        OnInitialized();
    }
    
    // Update is called once per frame
    void Update ()
    {
        if (Target != null)
        {
            FacePoint(Target.position);

            // The step is capped at Speed * Time.deltaTime, so it never overshoots: Speed 2 over a
            // 0.5 s frame moves at most 1 unit.
            CachedTransform.position = Vector3.MoveTowards(CachedTransform.position, Target.position + PositionalOffset, Speed * Time.deltaTime);

            OnMove();
        
            // Squared distance under 1 means within 1 unit of the offset point the mover heads for.
            if ((CachedTransform.position - (Target.position + PositionalOffset)).sqrMagnitude < 1.0f)
            {
                OnTargetReached();
            }
        }
        else
        {
            // A missing target counts as reached.
            OnTargetReached();
        }
    }

    public virtual void OnInitialized()
    {

    }

    public virtual void OnMove()
    {
            
    }

    public virtual void OnTargetReached()
    {
        Debug.Log("FUCCKKKKK!!!");
        Destroy(this.gameObject);
    }

    public void FacePoint(Vector3 thePosition)
    {
        Vector3 _direction = thePosition - CachedTransform.position;
        // Zeroing y limits the turn to yaw.
        _direction.y = 0;
        if (_direction != Vector3.zero)
        {
            CachedTransform.rotation = Quaternion.LookRotation(_direction);
            // The offset's x and z replace pitch and roll outright; only its y is added to the
            // computed yaw.
            CachedTransform.eulerAngles = new Vector3(RotationalOffset.x, CachedTransform.eulerAngles.y + RotationalOffset.y, RotationalOffset.z);
        }
    }
}
