/*
 * Drives an enemy unit: while fire is set, FixedUpdate adds time and spawns a bullet each rate
 * seconds, with a sound, a muzzle flash and a small random rotation. Fire switches that flag,
 * Knife plays the knife animation and sends Die to the target, Alarm spawns a child alarm object,
 * and the Die coroutine stops firing and disables control and colliders before destroying the
 * object two seconds later.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class AI_control : MonoBehaviour
{
    public Transform launchPosition;
    public Rigidbody2D Bullet;
    public GameObject Muzzle;
    public GameObject alarm;
    public GameObject[] DiePref;
    public float rate = 0.1f;
    public float accuraty = 0.1f;
    public bool fire;
    public float t;
    public Animator m_Anim;
    public MonoBehaviour controller;
    public Collider2D collider0;
    public Collider2D collider1;
    public AudioSource Sound;
    public AudioClip Sound_fire;
    public AudioClip[] Sound_die;

    public virtual void Start()
    {
    }

    public virtual void FixedUpdate()
    {
        if (fire)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so t counts physics time.
            t += Time.deltaTime;
            if (t >= rate)
            {
                Sound.clip = Sound_fire;
                Sound.pitch = Random.Range(0.95F, 1.05F);
                Sound.Play();
                Muzzle.active = true;
                Rigidbody2D bullet = (Rigidbody2D)Instantiate(Bullet, launchPosition.transform.position, launchPosition.transform.rotation);
                // Negating the scale flips the bullet relative to this unit's own facing.
                bullet.transform.localScale = -this.transform.localScale;
                Quaternion bulletRotation = bullet.transform.rotation;
                // Sets the raw quaternion z component to a random value within plus or minus
                // accuraty, giving the shots a spread.
                bulletRotation.z = Random.Range(-accuraty, accuraty);
                bullet.transform.rotation = bulletRotation;
                // Resetting to zero drops any time left over past rate.
                t = 0;
            }
        }
    }

    public virtual void Fire(bool f)
    {
        fire = f;
    }

    public virtual void Knife(GameObject g)
    {
        m_Anim.SetBool("knife", true);
        g.gameObject.SendMessage("Die", 0);
    }

    public virtual void Alarm()
    {
        GameObject alarmCopy = Instantiate(alarm, transform.position, transform.rotation) as GameObject;
        // Parenting makes the alarm follow the unit, and it is destroyed along with the unit.
        alarmCopy.transform.parent = transform;
    }

    public virtual System.Collections.IEnumerator Die(int i)
    {
        fire = false;
        Sound.clip = Sound_die[Random.Range(0, Sound_die.Length)];
        Sound.pitch = Random.Range(0.95F, 1.05F);
        Sound.volume = 0.3F;
        Sound.Play();
        m_Anim.SetBool("die", true);
        controller.enabled = false;
        collider0.enabled = false;
        collider1.enabled = false;
        // Sleep halts the body's physics motion during the two-second death animation.
        gameObject.GetComponent<Rigidbody2D>().Sleep();
        yield return new WaitForSeconds(2);
        Destroy(gameObject);
    }

    public virtual void Main()
    {
    }

    public AI_control()
    {
        rate = 0.1f;
        accuraty = 0.1f;
        // Starting t at rate makes the first FixedUpdate with fire set shoot at once.
        t = rate;
    }
}
