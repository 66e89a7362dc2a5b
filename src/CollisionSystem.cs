using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Spawns the falling colliders in the gravity container, and turns taps on the play area into
/// colliders.
/// </summary>
public class CollisionSystem : MonoBehaviour
{
    public static CollisionSystem s;
    public GameObject colliderPrefab;
    public Transform gravityContainer;
    public Sprite tapSprite;
    public int colliderLimit = 100;
    [HideInInspector]
    public int activeColliders = 0;

    private void Awake()
    {
        s = this;
    }

    public void CreateCollider(bool tap, Vector2 pos, double worth, bool rapid, bool mighty, int mult)
    {
        GameObject col = Instantiate(colliderPrefab, gravityContainer);
        col.transform.localPosition = pos;
        GravityCollider gravityCollider = col.GetComponent<GravityCollider>();
        gravityCollider.worth = worth;
        gravityCollider.mult = mult;
        gravityCollider.mighty = mighty;
        gravityCollider.rapid = rapid;
        Image image = col.GetComponent<Image>();
        image.sprite = tap ? tapSprite : IngameMenu.s.currentCreation.sprite;
        // Tinted as the building bars are: both effects cyan, mighty blue, rapid green.
        if (rapid && mighty)
            image.color = new Color(0, 1, 1);
        else if (rapid)
            image.color = new Color(0, 1, 0.5f);
        else if (mighty)
            image.color = new Color(0, 0.5f, 1);
        else
            image.color = Color.white;
        activeColliders++;
    }

    //Called by the play area's button
    public void TapBt()
    {
        double worth = IngameMenu.s.Tap(false);
        int mult = AbilityMenu.multitapping + 1;
        // Over the collider limit, the tap's worth is paid out directly, as auto-taps are.
        if (activeColliders > colliderLimit)
        {
            Player.ChangeMatter(worth * mult);
        }
        else
        {
            float x = (Random.value - 0.5f) * Constants.C.XRANGE;
            float y = Constants.C.YPOS + (Random.value - 0.5f) * Constants.C.YRANGE;
            CreateCollider(true, new Vector2(x, y), worth, false, IngameMenu.s.didCrit, mult);
        }
    }
}
