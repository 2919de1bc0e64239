/*
 * Base behaviour for gameplay objects: each Update moves the transform by Speed in local space,
 * per frame rather than per second, and helpers forward sound requests to the SoundMgr singleton.
 */
using UnityEngine;

namespace MelbeFen.Object
{
    /**
     * プレイオブジェクト基底クラス
     */
    
    public class PlayObject : MonoBehaviour
    {
        public Vector2 Speed = new Vector2(0.0f, 0.0f);

        protected void loadSound(string key, string path)
        {
            // SoundMgr.instance must already be set, i.e. a SoundMgr has run Awake.
            Sound.SoundMgr.instance.loadSound(key, path);
        }

        protected void playSound(string key)
        {
            Sound.SoundMgr.instance.playSound(key);
        }

        protected void destroy()
        {
            Destroy(this.gameObject);
        }

        // Use this for initialization
        public virtual void Awake()
        {
        }

        public virtual void Start()
        {
        }

        // Update is called once per frame
        public virtual void Update()
        {
            transform.Translate(Speed.x, Speed.y, 0);
        }
    }
}
