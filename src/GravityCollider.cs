/*
 * Turns an object into income when it hits something or leaves the play area. Collide adds worth ×
 * mult to matter and lowers CollisionSystem's active count. Depending on settings and the current
 * menu, it also spawns particles, a floating number and an explosion sound, and the object is
 * destroyed 0.25 s later.
 */
using UnityEngine;
using UnityEngine.UI;

public class GravityCollider : MonoBehaviour
{
    [HideInInspector]
    public int mult = 1;

    [HideInInspector]
    public bool mighty;

    [HideInInspector]
    public bool rapid;

    [HideInInspector]
    public double worth;

    private bool didCollide = false;

    private void Update()
    {
        // Out of bounds means beyond ±gravityColliderOffset horizontally, above 950, or below a
        // floor of 360. The floor drops to -20 while IngameMenu.tapMaximized is set.
        int maxheight = IngameMenu.tapMaximized ? -20 : 360;
        if(transform.position.x < -Controller.s.gravityColliderOffset ||
            transform.position.x > Controller.s.gravityColliderOffset ||
            transform.position.y < maxheight ||
            transform.position.y > 950)
        {
            Collide();
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        Collide();
    }

    private void Collide()
    {
        // Update keeps calling Collide during the 0.25 s before destruction, and a physics hit can
        // follow a bounds exit. This flag makes the payout and the counter decrement happen only
        // once.
        if (!didCollide)
        {
            CollisionSystem.s.activeColliders--;
            Player.ChangeMatter(worth * mult);
            didCollide = true;

            if (HomeMenu.effectsOn)
            {
                if (MenuControl.s.curState == Constants.C.MenuStates.Buildings || MenuControl.s.curState == Constants.C.MenuStates.Upgrades)
                {
                    GameObject particle = Instantiate(IngameMenu.s.particlePrefab, IngameMenu.s.particlesContainer.transform);
                    particle.transform.position = new Vector3(transform.position.x, transform.position.y, 90);

                    ParticleSystem.MainModule settings = particle.GetComponent<ParticleSystem>().main;
                    settings.startColor = GetComponent<Image>().color;
                    Destroy(particle, 0.5f);
                }
            }

            if (HomeMenu.numbersOn)
            {
                int fontSize = 32;
                Color flyawayColor = Color.white;

                // Both flags together give cyan at size 42, and either flag alone gives a blue or
                // green tint at size 36.
                if (rapid && mighty)
                {
                    flyawayColor = new Color(0, 1, 1);
                    fontSize = 42;
                }
                else if(mighty)
                {
                    flyawayColor = new Color(0, 0.5f, 1);
                    fontSize = 36;
                }
                else if (rapid)
                {
                    flyawayColor = new Color(0, 1, 0.5f);
                    fontSize = 36;
                }

                if(mult > 1)
                {
                    // With a multiplier the label shows the base worth and the factor: worth 1500
                    // and mult 3 show "+1.5kx3".
                    FloatTxt.s.Init(Converter.Convert(worth) + "x" + mult, transform.position.x, transform.position.y, flyawayColor, 0.5f, fontSize);
                }
                else
                {
                    FloatTxt.s.Init(worth, transform.position.x, transform.position.y, flyawayColor, 0.5f, fontSize);
                }
            }

            GetComponent<Animator>().SetTrigger("Collide");
            Destroy(gameObject, 0.25f);
            if (MenuControl.s.curState == Constants.C.MenuStates.Buildings || MenuControl.s.curState == Constants.C.MenuStates.Upgrades)
            {
                Music.s.PlayExplosion();
            }
        }
    }
}
