using System;
using Boo.Lang.Runtime;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class MonsterScript : MonoBehaviour
{
    public UnityScript.Lang.Array enemy;
    public UnityScript.Lang.Array bird;
    public UnityScript.Lang.Array dog;
    private int dogMax;
    private int teslaHits;
    private float teslaRangePlus;

    public MonsterScript()
    {
        enemy = new UnityScript.Lang.Array(new object[1]
        {
            typeof (GameObject)
        });
        bird = new UnityScript.Lang.Array(new object[1]
        {
            typeof (GameObject)
        });
        dog = new UnityScript.Lang.Array(new object[1]
        {
            typeof (GameObject)
        });
        teslaHits = 3;
    }

    public virtual void Start()
    {
        StartTesla();
        dogMax = MissionManager.GetZombieDogsNum();
        if (dogMax == 1)
            dogMax = 2;
    }

    public virtual bool CanAddMonster()
    {
        return enemy.length < 35;
    }

    public virtual bool CanAddBird()
    {
        return bird.length < 3;
    }

    public virtual bool CanAddDog()
    {
        return dog.length < dogMax;
    }

    public virtual void AddMonster(GameObject m, bool isCrawler)
    {
        if (isCrawler)
            m.name = "c";
        enemy.push(m);
    }

    public virtual void AddBird(GameObject m)
    {
        bird.push(m);
    }

    public virtual void AddDog(GameObject m)
    {
        dog.push(m);
    }

    public virtual int AliveZombieNum()
    {
        return enemy.length;
    }

    public virtual void Remove(GameObject go)
    {
        var length = enemy.length;
        for (var index = 0; index < length; ++index)
            if (RuntimeServices.EqualityOperator(enemy[index], go))
            {
                enemy[index] = enemy[length - 1];
                enemy.pop();
                break;
            }
    }

    public virtual void RemoveBird(GameObject go)
    {
        var length = bird.length;
        for (var index = 0; index < length; ++index)
            if (RuntimeServices.EqualityOperator(bird[index], go))
            {
                bird[index] = bird[length - 1];
                bird.pop();
                break;
            }
    }

    public virtual void RemoveDog(GameObject go)
    {
        var length = dog.length;
        for (var index = 0; index < length; ++index)
            if (RuntimeServices.EqualityOperator(dog[index], go))
            {
                dog[index] = dog[length - 1];
                dog.pop();
                break;
            }
    }

    public virtual GameObject GetMonsterInCone(Vector3 pos, Vector3 dir, float mDot, float range)
    {
        var length = enemy.length;
        range *= range;
        for (var index = 0; index < length; ++index)
        {
            var gameObject = enemy[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy)
            {
                var vector3 = gameObject.transform.position - pos;
                if (vector3.sqrMagnitude < range && Vector3.Dot(Vector3.Normalize(vector3), dir) > mDot)
                    return gameObject;
            }
        }
        return null;
    }

    public virtual GameObject GetMonsterInFrontDist(Vector3 pos, Vector3 dir, float range, bool crawlers)
    {
        var length = enemy.length;
        range *= range;
        Vector3 vector3_1 = dir;
        vector3_1.x = dir.z;
        vector3_1.z = -dir.x;
        var vector3_2 = vector3_1 * 0.8f;
        for (var index = 0; index < length; ++index)
        {
            var gameObject = enemy[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && (crawlers || gameObject.name != "c"))
            {
                var vector3_3 = gameObject.transform.position - pos;
                if (vector3_3.sqrMagnitude < range && Vector3.Dot(vector3_3, dir) > 0.0 && Vector3.Dot(vector3_3 - vector3_2, vector3_2) < 0.0 && Vector3.Dot(vector3_3 + vector3_2, -vector3_2) < 0.0)
                    return gameObject;
            }
        }
        return null;
    }

    public virtual void StartTesla()
    {
        teslaHits = 2;
        if (PlayerPrefs.HasKey("Upgrade152"))
        {
            teslaHits = 3;
            teslaRangePlus = 0.5f;
        }
        if (PlayerPrefs.HasKey("Upgrade153"))
        {
            teslaHits = 4;
            teslaRangePlus = 1f;
        }
        if (!PlayerPrefs.HasKey("Upgrade154"))
            return;
        teslaHits = 5;
        teslaRangePlus = 2f;
    }

    public virtual void ElectroChain(Vector3 startPos, GameObject enemy, float range, GameObject prefab, float damage)
    {
        var num = 2f;
        range += teslaRangePlus;
        CreateElectro(startPos, enemy.transform.position + Vector3.up * num, prefab);
        enemy.SendMessage("GetUpHit", new Vector4(startPos.x, 0.0f, startPos.z, damage));
        var monsters = Get_n_Monsters(enemy.transform.position, range, teslaHits, enemy);
        startPos = enemy.transform.position + Vector3.up * num;
        for (var index = 0; index < teslaHits; ++index)
        {
            if (!monsters[index]) return;
            enemy = monsters[index];
            CreateElectro(startPos, enemy.transform.position + Vector3.up * num, prefab);
            enemy.SendMessage("GetUpHit", new Vector4(startPos.x, 0.0f, startPos.z, damage));
            startPos = enemy.transform.position + Vector3.up * num;
        }
    }

    public virtual void CreateElectro(Vector3 startPos, Vector3 endPos, GameObject prefab)
    {
        GameObject gameObject = (GameObject) Instantiate(prefab, (startPos + endPos) / 2f, Quaternion.identity);
        gameObject.SetActive(true);
        var num = (startPos - endPos).magnitude + 0.4f;
        var localScale = gameObject.transform.localScale;
        localScale.y = num;
        gameObject.transform.localScale = localScale;
        localScale = gameObject.transform.localScale;
        localScale.x += num * 0.05f;
        gameObject.transform.localScale = localScale;
        gameObject.transform.LookAt(startPos);
        var eulerAngles = gameObject.transform.localEulerAngles;
        eulerAngles.x += 90f;
        gameObject.transform.localEulerAngles = eulerAngles;
        Destroy(gameObject, 0.4f);
    }

    public virtual GameObject[] Get_n_Monsters(Vector3 pos, float range, int num, GameObject except)
    {
        var length = enemy.length;
        var gameObjectArray = new GameObject[num];
        var index1 = 0;
        range *= range;
        for (var index2 = 0; index2 < length; ++index2)
        {
            var gameObject = enemy[index2] as GameObject;
            if (gameObject != except && gameObject && gameObject.activeInHierarchy)
            {
                var sqrMagnitude = (gameObject.transform.position - pos).sqrMagnitude;
                if (sqrMagnitude < range)
                {
                    gameObjectArray[index1] = gameObject;
                    ++index1;
                    if (index1 == num)
                        return gameObjectArray;
                }
            }
        }
        for (var index2 = index1; index2 < num; ++index2)
            gameObjectArray[index1] = null;
        return gameObjectArray;
    }

    public virtual object HitMonsterInFrontDist(Vector3 pos, Vector3 dir, float range, float damage)
    {
        var length = enemy.length;
        range *= range;
        Vector3 vector3_1 = dir;
        vector3_1.x = dir.z;
        vector3_1.z = -dir.x;
        var vector3_2 = vector3_1 * 0.8f;
        for (var index = 0; index < length; ++index)
        {
            var gameObject = enemy[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && gameObject.name != "c")
            {
                var vector3_3 = gameObject.transform.position - pos;
                var sqrMagnitude = vector3_3.sqrMagnitude;
                if (sqrMagnitude < range && Vector3.Dot(vector3_3, dir) > 0.0 && Vector3.Dot(vector3_3 - vector3_2, vector3_2) < 0.0 && Vector3.Dot(vector3_3 + vector3_2, -vector3_2) < 0.0)
                {
                    gameObject.SendMessage("Hit", new Vector4(pos.x, 0.0f, pos.z, damage));
                    if (enemy.length != length)
                    {
                        length = enemy.length;
                        --index;
                    }
                }
            }
        }
        return null;
    }

    public virtual object SetFireMonsterInFrontDist(Vector3 pos, Vector3 dir, float range, float damage)
    {
        var length = enemy.length;
        range *= range;
        Vector3 vector3_1 = dir;
        vector3_1.x = dir.z;
        vector3_1.z = -dir.x;
        var vector3_2 = vector3_1 * 0.8f;
        for (var index = 0; index < length; ++index)
        {
            var gameObject = enemy[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy)
            {
                var vector3_3 = gameObject.transform.position - pos;
                var sqrMagnitude = vector3_3.sqrMagnitude;
                if (sqrMagnitude < range && Vector3.Dot(vector3_3, dir) > 0.0 && Vector3.Dot(vector3_3 - vector3_2, vector3_2) < 0.0 && Vector3.Dot(vector3_3 + vector3_2, -vector3_2) < 0.0)
                {
                    gameObject.SendMessage("SetFire", damage);
                    if (enemy.length != length)
                    {
                        length = enemy.length;
                        --index;
                    }
                }
            }
        }
        return null;
    }

    public virtual GameObject GetNearestBirdOrMonster(Vector3 pos, float range)
    {
        var num = range * range;
        var length1 = bird.length;
        for (var index = 0; index < length1; ++index)
        {
            var gameObject = bird[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy)
            {
                var sqrMagnitude = (gameObject.transform.position - pos).sqrMagnitude;
                if (sqrMagnitude < num)
                    return gameObject;
            }
        }
        return GetNearestMonster(pos, range);
    }

    public virtual GameObject GetNearestMonster(Vector3 pos, float range)
    {
        var nearestMonsterTower = GetNearestMonsterTower(pos, range);
        if (nearestMonsterTower)
            range = Vector3.SqrMagnitude(pos - nearestMonsterTower.transform.position);
        else
            range *= range;
        var length1 = bird.length;
        for (var index = 0; index < length1; ++index)
        {
            var gameObject = bird[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy)
            {
                var sqrMagnitude = (gameObject.transform.position - pos).sqrMagnitude;
                if (sqrMagnitude < range)
                {
                    range = sqrMagnitude;
                    nearestMonsterTower = gameObject;
                }
            }
        }
        var length2 = dog.length;
        for (var index = 0; index < length2; ++index)
        {
            var gameObject = dog[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy)
            {
                var sqrMagnitude = (gameObject.transform.position - pos).sqrMagnitude;
                if (sqrMagnitude < range)
                {
                    range = sqrMagnitude;
                    nearestMonsterTower = gameObject;
                }
            }
        }
        return nearestMonsterTower;
    }

    public virtual GameObject GetNearestMonsterGround(Vector3 pos, float range)
    {
        var nearestMonsterTower = GetNearestMonsterTower(pos, range);
        var length = dog.length;
        if (length < 1)
            return nearestMonsterTower;
        
        if (nearestMonsterTower)
            range = Vector3.SqrMagnitude(pos - nearestMonsterTower.transform.position);
        else
            range *= range;
        for (var index = 0; index < length; ++index)
        {
            var gameObject = dog[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy)
            {
                var sqrMagnitude = (gameObject.transform.position - pos).sqrMagnitude;
                if (sqrMagnitude < range)
                {
                    range = sqrMagnitude;
                    nearestMonsterTower = gameObject;
                }
            }
        }
        return nearestMonsterTower;
    }

    public virtual GameObject GetNearestMonsterTower(Vector3 pos, float range)
    {
        var length1 = enemy.length;
        GameObject gameObject1 = null;
        range *= range;
        for (var index = 0; index < length1; ++index)
        {
            var gameObject2 = enemy[index] as GameObject;
            if (gameObject2 && gameObject2.activeInHierarchy)
            {
                var sqrMagnitude = (gameObject2.transform.position - pos).sqrMagnitude;
                if (sqrMagnitude < range)
                {
                    range = sqrMagnitude;
                    gameObject1 = gameObject2;
                }
            }
        }
        return gameObject1;
    }

    public virtual GameObject GetMonsterSentryGun(Vector3 pos, float range)
    {
        var length = enemy.length;
        range *= range;
        for (var index = 0; index < length; ++index)
        {
            var gameObject = enemy[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && gameObject.name != "c" && (gameObject.transform.position - pos).sqrMagnitude < range)
                return gameObject;
        }
        return null;
    }

    public virtual GameObject GetMonsterTower(Vector3 pos, float range)
    {
        var length = enemy.length;
        range *= range;
        for (var index = 0; index < length; ++index)
        {
            var gameObject = enemy[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && (gameObject.transform.position - pos).sqrMagnitude < range)
                return gameObject;
        }
        return null;
    }

    public virtual GameObject GetZombieInRange(Vector3 pos, float range)
    {
        var length = enemy.length;
        range *= range;
        for (var index = 0; index < length; ++index)
        {
            var gameObject = enemy[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && (gameObject.transform.position - pos).sqrMagnitude < range)
                return gameObject;
        }
        return null;
    }

    public virtual void HitMonster(Vector3 pos, float range, float damage)
    {
        var length1 = enemy.length;
        range *= range;
        var index1 = 0;
        while (index1 < length1)
        {
            var gameObject = enemy[index1] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && (gameObject.transform.position - pos).sqrMagnitude < range)
            {
                gameObject.SendMessage("Hit", new Vector4(pos.x, 0.0f, pos.z, damage));
                if (enemy.length != length1)
                {
                    length1 = enemy.length;
                    --index1;
                }
            }
            ++index1;
        }
        var length2 = dog.length;
        var index2 = 0;
        while (index2 < length2)
        {
            var gameObject = dog[index2] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && (gameObject.transform.position - pos).sqrMagnitude < range)
            {
                gameObject.SendMessage("Hit", new Vector4(pos.x, 0.0f, pos.z, damage));
                if (dog.length != length2)
                {
                    length2 = dog.length;
                    --index2;
                }
            }
            ++index2;
        }
        var length3 = bird.length;
        var index3 = 0;
        while (index3 < length3)
        {
            var gameObject = bird[index3] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && (gameObject.transform.position - pos).sqrMagnitude < range)
            {
                gameObject.SendMessage("Hit", new Vector4(pos.x, 0.0f, pos.z, damage));
                if (bird.length != length3)
                {
                    length3 = bird.length;
                    --index3;
                }
            }
            ++index3;
        }
    }

    public virtual void HitMonsterByBulldozer(Vector3 pos, float range, float damage)
    {
        var length = enemy.length;
        range *= range;
        for (var index = 0; index < length; ++index)
        {
            var gameObject = enemy[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && (gameObject.transform.position - pos).sqrMagnitude < range)
            {
                gameObject.SendMessage("HitByBulldozer", new Vector4(pos.x, 0.0f, pos.z, damage));
                if (enemy.length != length)
                {
                    length = enemy.length;
                    --index;
                }
            }
        }
    }

    public virtual void FeedMonster(Vector3 pos, float range, float feedTime)
    {
        range *= range;
        var length1 = enemy.length;
        var index1 = 0;
        while (index1 < length1)
        {
            var gameObject = enemy[index1] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && (gameObject.transform.position - pos).sqrMagnitude < range)
            {
                gameObject.SendMessage("Feed", feedTime);
                if (enemy.length != length1)
                {
                    length1 = enemy.length;
                    --index1;
                }
            }
            ++index1;
        }
        var length2 = dog.length;
        var index2 = 0;
        while (index2 < length2)
        {
            var gameObject = dog[index2] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && (gameObject.transform.position - pos).sqrMagnitude < range)
            {
                gameObject.SendMessage("Feed", feedTime);
                if (dog.length != length2)
                {
                    length2 = dog.length;
                    --index2;
                }
            }
            ++index2;
        }
    }

    public virtual void SetFireMonster(Vector3 pos, float range, float damage)
    {
        var length1 = enemy.length;
        range *= range;
        var index1 = 0;
        while (index1 < length1)
        {
            var gameObject = enemy[index1] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && (gameObject.transform.position - pos).sqrMagnitude < range)
            {
                gameObject.SendMessage("SetFire", damage);
                if (enemy.length != length1)
                {
                    length1 = enemy.length;
                    --index1;
                }
            }
            ++index1;
        }
        var length2 = dog.length;
        var index2 = 0;
        while (index2 < length2)
        {
            var gameObject = dog[index2] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && (gameObject.transform.position - pos).sqrMagnitude < range)
            {
                gameObject.SendMessage("SetFire", damage);
                if (dog.length != length2)
                {
                    length2 = dog.length;
                    --index2;
                }
            }
            ++index2;
        }
    }

    public virtual GameObject FindTargetForBazooka(Vector3 pos, float shootRange, float hitRange)
    {
        var num1 = shootRange * shootRange;
        float num2 = hitRange * hitRange;
        var length1 = enemy.length;
        for (var index = 0; index < length1; ++index)
        {
            var gameObject = enemy[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy)
            {
                var sqrMagnitude = (gameObject.transform.position - pos).sqrMagnitude;
                if (sqrMagnitude < num1 && sqrMagnitude > num2)
                    return gameObject;
            }
        }
        var length2 = dog.length;
        for (var index = 0; index < length2; ++index)
        {
            var gameObject = dog[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy)
            {
                var sqrMagnitude = (gameObject.transform.position - pos).sqrMagnitude;
                if (sqrMagnitude < num1 && sqrMagnitude > num2)
                    return gameObject;
            }
        }
        return null;
    }

    public virtual void Main()
    {
    }
}
