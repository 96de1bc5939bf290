/*
 * Flies a projectile toward a target, plays its animations, and reports the hit to LevelManager
 * under its id. Spawn must run first, because Update moves the object only after Spawn has set
 * initiated. In ring mode, Spawn skips the flight and hits at once. ImpactDone destroys the object
 * after the hit.
 */
using UnityEngine;

[System.Serializable]
public class soundReferenceProjectile{
    public soundTypeProjectile s_type;
    public string s_name;
}


public class projectile : MonoBehaviour
{
    bool stillMoving = true;
    public float speed;
    public Animator anim;
    string element;
    bool initiated;
    Vector3 targetPosition;
    int myId;
    GameObject mapRendererObj;
    Transform arena;
    int size;
    bool soundless;
    float previousSpeed = 1f;

    public soundReferenceProjectile[] projectileSoundTypes;

    public void Spawn(Transform target, string elem, int id, bool isRing, bool elevated, int refSize, bool skipSounds){
        arena = GameObject.FindWithTag("arena").GetComponent<Transform>();
        transform.SetParent(arena);
        size = refSize;
        soundless = skipSounds;
        if(isRing){
            element = elem;
            transform.position = new Vector3(target.position.x + 0.125f*GM.tileSize*GM.sizeMultiplier, target.position.y + 0.5f*GM.tileSize*GM.sizeMultiplier, 0);
            stillMoving = false;
            myId = id;
            // element and myId are set before this call because ProjectileHit builds its clip name
            // from element and reports myId.
            ProjectileHit((int)size);
            return;
        }
        if(elem != "Missle" && elem != "MissleAbs" && elem != "Meteor" && elem != "Electric"){
            anim.Play(elem + "Projectile_Start");
        }
        else{
            anim.Play(elem + "Projectile_Fly");
        }
        if(elem == "Missle"){
            // Random.Range on floats can return any value from 0 to 1 inclusive, so speed is
            // scaled by a factor between 2 and 3.
            speed *= 2 +  Random.Range(0f, 1f);
        }
        if(elem == "MissleAbs"){
            speed *= 2 +  Random.Range(0f, 1f);
        }
        if(elem == "Meteor"){
            speed *= 2;
        }
        if(elem == "Electric"){
            speed *= 2;
        }
        element = elem;
        // Spawn point and target get the same offset, so the path keeps its direction. With
        // tileSize 1 and sizeMultiplier 1, a target at (3, 2) becomes (3.125, 2.5).
        targetPosition = new Vector3(target.position.x + 0.125f*GM.tileSize*GM.sizeMultiplier, target.position.y + 0.5f*GM.tileSize*GM.sizeMultiplier, 0);
        transform.position = new Vector3(transform.position.x + 0.125f*GM.tileSize*GM.sizeMultiplier, transform.position.y + 0.5f*GM.tileSize*GM.sizeMultiplier, 0);
        if(elevated){
            targetPosition = new Vector3(targetPosition.x, targetPosition.y + GM.tileSize/2, targetPosition.z);
        }
        Vector3 diff = targetPosition - transform.position;
        float angle = Mathf.Atan2(diff.y, diff.x)*Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
        // Atan2 gives the path's angle from the x axis. Turning a further -90 degrees points the
        // object's up axis along the path.
        transform.Rotate(0,0,-90);
        initiated = true;
        myId = id;

    }

    void Update(){
        if(GM.gameSpeed != previousSpeed){
            previousSpeed = GM.gameSpeed;
            anim.speed = GM.gameSpeed;
        }
        if(stillMoving && initiated){
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, speed*Time.deltaTime*GM.gameSpeed);

            // A squared distance of 4 means within 2 units, tested without a square root.
            // MoveTowards never overshoots, so a positive speed always reaches this point.
            if((transform.position - targetPosition).sqrMagnitude <= 4){
                stillMoving = false;
                ProjectileHit((int)size);
            }
        }
    }

    void ProjectileHit(int size){
        transform.rotation = Quaternion.identity;
        // Added to the Spawn offset of +0.125 and +0.5, this shift leaves the impact half a tile
        // right of the target and level with it.
        transform.position = new Vector3(transform.position.x + 0.375f*GM.tileSize*GM.sizeMultiplier, transform.position.y - 0.5f*GM.tileSize*GM.sizeMultiplier, 0);
        if(size >= 2){
            anim.Play(element + "Projectile_BigImpact");
        }
        else{
            anim.Play(element + "Projectile_Impact");
        }
        mapRendererObj = GameObject.FindWithTag("levelManager");
        mapRendererObj.GetComponent<LevelManager>().BombardmentResult(myId);
        
    }

    public void ImpactDone(){
        Destroy(gameObject);
        
    }

    public void PlaySound(soundTypeProjectile type){
        if(soundless){return;}
        // Here element is each array entry, not the field. Find returns null when no entry
        // matches, so every type played needs an entry.
        AudioManager.instance.PlaySound(System.Array.Find(projectileSoundTypes, element => element.s_type == type).s_name);
    }


}
