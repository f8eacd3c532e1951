/*
 * Base for pickup bonuses: while moving it flies forward at a random speed until it passes its
 * distance from the start point and bursts. On a trigger contact with Belka it hands itself to
 * GameHandler and then runs the subclass ActivateBonus hook, which is empty here.
 */
using UnityEngine;

public class BonusScript : SpaceObjectScript
{
    public int Id;
    public float BonusTime;
    private bool _destroyFlag;
    private float _destroyTimer = 1f;

    protected void Start()
    {
        // Speed is drawn once per bonus between MinSpeed and MaxSpeed.
        _speed = Random.Range(MinSpeed, MaxSpeed);
    }

    protected void Update()
    {
        if (_isMoving)
        {
            if (Vector3.Distance(transform.position, _initialPosition) > _distance)
            {
                DestroySpaceObject();
            }
            transform.localPosition += transform.forward * _speed * Time.deltaTime;
        }
    }

    protected void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Belka"))
        {
            Debug.Log("BONUS CAUGHT: " + name);
            // Consumption is reported to GameHandler before the subclass effect runs.
            GameHandler.Instance.ConsumeBonusObject(_isMoving, gameObject);
            ActivateBonus();   
        }
    }
    
    protected virtual void ActivateBonus()
    {
        
    }

    public override void DestroySpaceObject()
    {
        base.DestroySpaceObject();
        GameObject particles = Instantiate(GameHandler.Instance.DestroyParticles, Vector3.zero, Quaternion.identity) as GameObject;
        particles.transform.parent = GameHandler.Instance.Belka.transform.parent;
        particles.transform.localPosition = transform.localPosition;
        particles.transform.up = transform.forward;
        // Unregisters from GameHandler, passing whether it was moving, before destroying itself.
        GameHandler.Instance.DeleteBonusObject(_isMoving, gameObject);
        Destroy(this.gameObject);
    }
}
