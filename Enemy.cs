/*
 * Drives a 2D enemy that casts a horizontal ray along its facing every frame and switches between
 * a calm state and an alarmed state. When calm, it turns in place or walks a loop of waypoints;
 * when alarmed, it chases the target along x and attacks. Left, Right and End only set direction
 * flags and the facing scale, and the end of Update turns those flags into Rigidbody2D horizontal
 * velocity and the run animation. Alarms and attacks go out as BroadcastMessage calls to this
 * object and its children.
 */
using UnityEngine;
public class Enemy : MonoBehaviour 
{
    //Поиск игрока
    public GameObject target;

    //Передвижение
    public float speed; //! Скорость передвижения врага
    public float fastspeed; //! Скорость передвижения врага после тревоги

    /// <summary>
    /// Vertical velocity that Jamp gives the Rigidbody2D, with horizontal velocity left as it is.
    /// </summary>
    public float jump;

    public float distLook; //! Дистанция, с которой враг преследует игрока
    public float distFire; //! Дистанция, с которой враг стреляет по игроку

    public float moveVelocity; //! Переменная с направлением движения
    public bool left; //! Движение влево
    public bool right; //! Движение вправо

    /// <summary>
    /// Index into point of the waypoint being walked to; it wraps back to 0 after the last one.
    /// </summary>
    public int wayNow;

    public bool defendMod;
    public bool wayMod;

    //State
    public bool calm;
    /// <summary>
    /// While alarmed and false, the enemy chases until within distFire; when true, that chase is
    /// skipped.
    /// </summary>
    public bool stayMod;
    public bool knifeMod;
    public bool walkMod;
    public bool allFireMod;

    /// <summary>
    /// Waypoints for wayMod; there must be at least one entry while wayMod is on, since
    /// point[wayNow] is read on every calm frame.
    /// </summary>
    public Transform[] point;
    public LayerMask Mask; //! Слои преград.
    public Animator m_Anim;
    /// <summary>
    /// Last measured distance: 3D distance to a waypoint when calm, and x-only distance to the
    /// target when alarmed.
    /// </summary>
    public float distTarget;

    //Атака
    public bool fire;//! Проверка на атаку

    /// <summary>
    /// Seconds since the last turn in defendMod.
    /// </summary>
    private float t; //! Переменная для защиты
    private float t2;
    private float wait;

    void Start() //! Функция, срабатывающая  при запуске игры
    {
        //Каждый запуск разное значения ожидания длч задумчивого патруля
        wait = Random.Range(1, 6);
    }
    void Update()
    {
        //Player Detected
        RaycastHit2D Detected = Physics2D.Raycast(transform.position, -Vector2.right * transform.localScale.x, distLook, Mask);




        //Спокойное состояние
        if (calm == true)
        {
            //Обнаружение игрока
            if (Detected.collider != null)
            {

                // The ray points along -x times localScale.x, so scale 1 (set by Left) looks left
                // and scale -1 (set by Right) looks right, always ahead of the walk.
                if (Detected.collider.gameObject.tag == "Player" || Detected.collider.gameObject.tag == "Bullet")
                {
                    if (Detected.collider.gameObject.layer == 10)
                    {
                        calm = false;
                        speed = fastspeed;
                        t2 = 0;
                        // Resetting t2 gives each alarm a fresh 12-second search before calming
                        // down.
                        BroadcastMessage("Alarm");

                    }
                }
            }
            //Защита путем переворота на 180 градусов
            if (defendMod == true)
            {
                t += Time.deltaTime;
                if (t >= wait) //Задумчиваесть
                {
                    // Flipping x also reverses the detection ray, while y and z are forced to 1.
                    transform.localScale = new Vector3(transform.localScale.x * -1, 1, 1);
                    t = 0;
                }
            }
            //Патрулирование определённому маршруту
            if (wayMod == true)
            {

                distTarget = Vector3.Distance(transform.position, point[wayNow].transform.position);
                // Within 0.5 units the next waypoint is taken; for example, with 3 points, index 2
                // goes to 3 and then wraps to 0.
                if (distTarget <= 0.5)
                {
                    wayNow++;
                    if (wayNow == point.Length)
                    {
                        wayNow = 0;
                    }
                }
                // Only x is compared, so the enemy heads to the waypoint horizontally.
                if (point[wayNow].transform.position.x < transform.position.x) Left();
                else Right();
            }

        }

        else
        {
            //Обычное передвижение
            if (stayMod != true)
            {
                distTarget = Dist(target); 
                if (distTarget >= distFire && fire != true)
                {
                    if (target.transform.position.x < transform.position.x) Left();
                    else Right();
                }
                else End();
            }
            // This runs after the stayMod block, so when both apply, this decision sets the final
            // flags.
            if (walkMod == true)
            {
                distTarget = Dist(target); 
                if (distTarget >= 1 && fire != true)
                {
                    if (target.transform.position.x < transform.position.x) Left();
                    else Right();
                }
                else End();
            }
            //Для ножевой атаки
            if (knifeMod == true)
            {
                //Attack system
                RaycastHit2D AttackKnife = Physics2D.Raycast(transform.position, -Vector2.right * transform.localScale.x, distFire, Mask);
                if (AttackKnife.collider != null)//Атака
                {
                    if (AttackKnife.collider.gameObject.tag == "Player" && AttackKnife.collider.gameObject.layer == 10)
                    {
                        // Knife receives the target object, and setting fire to true halts both
                        // chase blocks on later frames.
                        BroadcastMessage("Knife", target);
                        fire = true;
                    }
                }
            }
            //Для искатеоных выстрелов по области
            else if (allFireMod == true)
            {
                // Sends Fire every alarmed frame without looking at the ray.
                BroadcastMessage("Fire", true);
                fire = true;
            }
            //Атака в обычном режиме
            else
            {
                //Attack system
                RaycastHit2D Attack = Physics2D.Raycast(transform.position, -Vector2.right * transform.localScale.x, distFire, Mask);

                if (Attack.collider != null)//Атака
                {
                    if (Attack.collider.gameObject.tag == "Player")
                    {
                        if (Attack.collider.gameObject.layer == 10)
                        {
                            // Fire receives the previous value of fire, so the first frame of a
                            // hit sends false and later frames send true.
                            BroadcastMessage("Fire", fire);
                            fire = true;
                        }
                        else
                        {
                            // A Player-tagged collider off layer 10 ends the alert at once, while
                            // a hit on anything not tagged Player changes nothing.
                            fire = false;
                            BroadcastMessage("Fire", fire);
                            calm = true;
                        }
                    }
                }
                else
                {
                    // t2 starts from 0 at each alarm and adds up over its frames without a hit; at 12
                    // seconds speed is set back to 2.5 rather than to its starting value.
                    t2 += Time.deltaTime;
                    fire = false;
                    BroadcastMessage("Fire", fire);
                    if (t2 >= 12)
                    {
                        calm = true;
                        speed = 2.5f;
                    }

                }
            }
        }


        //Передвижение 
        moveVelocity = 0f;
        // If both flags are set, right wins because it is checked second.
        if (left == true)
        {
            moveVelocity = -speed;
            m_Anim.SetBool("run", true);
        }

        if (right == true)
        {
            moveVelocity = speed;
            m_Anim.SetBool("run", true);
        }

        if (moveVelocity == 0f)
        {
            m_Anim.SetBool("run", false);
        }
        // Only x is replaced, so y keeps gravity and jumps.
        GetComponent<Rigidbody2D>().velocity = new Vector2((moveVelocity), GetComponent<Rigidbody2D>().velocity.y);

    }
    //Опеределение дистанции до игрока
    public float Dist(GameObject point)
    {
        // Returns the absolute x gap: self at 2 and target at 5 gives 2-5=-3, which is negated to
        // 3, and swapped positions also give 3.
        float distanceToPoint;
        if (transform.position.x < point.transform.position.x)
        {
            distanceToPoint = transform.position.x - point.transform.position.x;
        }
        else
        {
            distanceToPoint = point.transform.position.x - transform.position.x;
        }
        return distanceToPoint *= -1;
    }
    public void Left()
    {
        right = false;
        left = true;
        transform.localScale = new Vector3(1, 1, 1);
    }
    public void Right()
    {
        right = true;
        left = false;
        transform.localScale = new Vector3(-1, 1, 1);
    }
    public void End()
    {
        // Clearing both flags makes Update set zero speed and turn the run animation off.
        right = false;
        left = false;
    }

    public void Jamp()
    {
        GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, jump);
    }
}
