/*
 * Keeps one persistent manager whose inspector values, the level area radius and the time to
 * remember an enemy unit, are read through static properties. Those two properties read the static
 * field directly and skip the lazy aIandUnitManager getter, so an instance must already be set by
 * Awake or by that getter.
 */
using UnityEngine;

public class AIandUnitManager : MonoBehaviour 
{
    private static AIandUnitManager instance;

    [SerializeField]
    private float levelAreaRadius = 5f;
    public static float LevelAreaRadius
    {
        get
        {
            return instance.levelAreaRadius;
        }
    }

    [SerializeField]
    private float timeToRememberEnemyUnit = 5f;
    public static float TimeToRememberEnemyUnit
    {
        get
        {
            return instance.timeToRememberEnemyUnit;
        }
    }
    
    public static AIandUnitManager aIandUnitManager
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<AIandUnitManager>();
                DontDestroyOnLoad(instance);
            }
            return instance;
        }
    }

    private void Awake()
    {
        //ensures that this is the only instance of our manager
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(instance);
        }
        else if (this != instance)
        {
            // Destroy(this) removes only this duplicate component and leaves its GameObject in
            // place.
            Destroy(this);
            return;
        }
    }
}
