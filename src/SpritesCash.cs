/*
 * Keeps the serialized font sprites and returns them by sprite name through one shared instance.
 * The first read of instance finds the scene object named SpritesCash, or spawns it from
 * Resources, then calls GenerateCash to build the lookup that FontSpriteByName reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpritesCash : MonoBehaviour {
    [SerializeField] private Sprite[] spritesFonts;

    private Dictionary<string, Sprite> dSpritesFonts;

    public static SpritesCash instance {
        get {
            if(_instance == null) {
                GameObject obj = GameObject.Find("SpritesCash");

                if(obj == null) {
                    GameObject pref = Instantiate(Resources.Load("SpritesCash")) as GameObject;

                    pref.name = "SpritesCash";

                    _instance = pref.GetComponent<SpritesCash>();
                }
                else {
                    _instance = obj.GetComponent<SpritesCash>();
                }

                _instance.GenerateCash();
            }

            return _instance;
        }
    }

    private static SpritesCash _instance = null;

    public void GenerateCash() {
        dSpritesFonts = new Dictionary<string, Sprite>(spritesFonts.Length);

        foreach(Sprite sprite in spritesFonts) {
            // Dictionary.Add throws on a repeated key, so every sprite in spritesFonts needs its
            // own name.
            dSpritesFonts.Add(sprite.name, sprite);
        }
    }

    public Sprite FontSpriteByName(string spriteName) {
        // An unknown name throws KeyNotFoundException rather than returning null.
        return dSpritesFonts[spriteName];
    }
}
