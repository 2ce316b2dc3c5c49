/*
 * Keeps three capped registries of spawned creatures: the main enemy list, birds and dogs. It
 * answers the spatial queries that weapons make: the first match in a radius, a cone or a forward
 * strip, the nearest target, or a tesla chain. Area effects send Unity messages (Hit,
 * HitByBulldozer, SetFire, Feed, GetUpHit) to each target in range. Removal swaps the last entry
 * into the freed slot, so list order is not stable. Loops that send messages step back when a
 * handler shrinks the list. Enemies renamed "c" count as crawlers, and some queries skip them.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class MonsterScript : MonoBehaviour
{
    /// <summary>
    /// Enemy registry that CanAddMonster caps at 35 entries; the Add methods themselves never check
    /// the caps, so callers must ask first.
    /// </summary>
    public UnityScript.Lang.Array enemy = new UnityScript.Lang.Array(typeof(GameObject));
    public UnityScript.Lang.Array bird = new UnityScript.Lang.Array(typeof(GameObject));
    public UnityScript.Lang.Array dog = new UnityScript.Lang.Array(typeof(GameObject));
    /// <summary>
    /// Set in Start from the mission's dog count; a value of 0 makes CanAddDog always false.
    /// </summary>
    private int dogMax;
    /// <summary>
    /// Number of extra hops a tesla chain makes after its first target; StartTesla overwrites it
    /// with a value from 2 to 5.
    /// </summary>
    private int teslaHits = 3;
    /// <summary>
    /// Added to every ElectroChain range; stays 0 unless an upgrade key is present.
    /// </summary>
    private float teslaRangePlus;

    public virtual void Start()
    {
        StartTesla();
        dogMax = MissionManager.GetZombieDogsNum();
        // A mission count of 1 is raised to 2, and every other count is kept as it is.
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
        // The name "c" is the crawler marker that GetMonsterInFrontDist, HitMonsterInFrontDist and
        // GetMonsterSentryGun check.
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

    /// <summary>
    /// Counts every registered enemy entry, whether or not it is currently active.
    /// </summary>
    public virtual int AliveZombieNum()
    {
        return enemy.length;
    }

    /// <summary>
    /// Removes the first match by moving the last entry into its slot and popping, so [A,B,C] minus
    /// A becomes [C,B]; an absent object leaves the list unchanged.
    /// </summary>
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

    /// <summary>
    /// Returns the first active enemy in list order, not the nearest, whose distance is under range
    /// and whose direction has a dot with dir above mDot. With a unit dir, mDot is the cosine of
    /// the half-angle, so 0.7 is about 45 degrees.
    /// </summary>
    public virtual GameObject GetMonsterInCone(Vector3 pos, Vector3 dir, float mDot, float range)
    {
        var length = enemy.length;
        range *= range;
        for (var index = 0; index < length; ++index)
        {
            var gameObject = enemy[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy)
            {
                var v = gameObject.transform.position - pos;
                if (v.sqrMagnitude < range && Vector3.Dot(Vector3.Normalize(v), dir) > mDot)
                    return gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Rotates dir 90 degrees in the XZ plane to get the sideways axis. The two halfWidth tests
    /// keep targets whose sideways offset lies within ±0.8 units when dir is unit length, and the
    /// first dot keeps only targets ahead. Crawlers are skipped unless crawlers is true.
    /// </summary>
    public virtual GameObject GetMonsterInFrontDist(Vector3 pos, Vector3 dir, float range, bool crawlers)
    {
        var length = enemy.length;
        range *= range;
        Vector3 side = dir;
        side.x = dir.z;
        side.z = -dir.x;
        var halfWidth = side * 0.8f;
        for (var index = 0; index < length; ++index)
        {
            var gameObject = enemy[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && (crawlers || gameObject.name != "c"))
            {
                var v = gameObject.transform.position - pos;
                if (v.sqrMagnitude < range && Vector3.Dot(v, dir) > 0f && Vector3.Dot(v - halfWidth, halfWidth) < 0f && Vector3.Dot(v + halfWidth, -halfWidth) < 0f)
                    return gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Later upgrade keys override earlier ones, so the strongest key present wins. With only
    /// Upgrade153 set, the chain gets 4 hops and +1 range; with no key it gets 2 hops and +0.
    /// </summary>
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

    /// <summary>
    /// Strikes the given monster first, then takes up to teslaHits other enemies within the widened
    /// range of that first monster. It hops through them in list order, and each bolt starts 2
    /// units above the previous target. Every search is centred on the first monster, not on the
    /// last hop, so at most teslaHits+1 monsters are hit.
    /// </summary>
    public virtual void ElectroChain(Vector3 startPos, GameObject monster, float range, GameObject prefab, float damage)
    {
        var height = 2f;
        range += teslaRangePlus;
        CreateElectro(startPos, monster.transform.position + Vector3.up * height, prefab);
        // The Vector4 carries the source x and z with y zeroed, and the damage in w.
        monster.SendMessage("GetUpHit", new Vector4(startPos.x, 0.0f, startPos.z, damage));
        var monsters = Get_n_Monsters(monster.transform.position, range, teslaHits, monster);
        startPos = monster.transform.position + Vector3.up * height;
        for (var index = 0; index < teslaHits; ++index)
        {
            // Get_n_Monsters leaves the unfilled tail of its array null, so the first empty slot
            // ends the chain.
            if (!monsters[index]) return;
            monster = monsters[index];
            CreateElectro(startPos, monster.transform.position + Vector3.up * height, prefab);
            monster.SendMessage("GetUpHit", new Vector4(startPos.x, 0.0f, startPos.z, damage));
            startPos = monster.transform.position + Vector3.up * height;
        }
    }

    /// <summary>
    /// Spawns the bolt at the midpoint and stretches its y scale to the distance plus 0.4. It
    /// widens x by 5% of that length: a distance of 4.6 gives y 5 and x +0.25. It then aims at
    /// startPos and tilts 90 degrees on x, so the stretched y axis runs along the segment. The bolt
    /// is destroyed after 0.4 s.
    /// </summary>
    public virtual void CreateElectro(Vector3 startPos, Vector3 endPos, GameObject prefab)
    {
        GameObject electro = (GameObject) Instantiate(prefab, (startPos + endPos) / 2f, Quaternion.identity);
        electro.SetActive(true);
        var length = (startPos - endPos).magnitude + 0.4f;
        var localScale = electro.transform.localScale;
        localScale.y = length;
        electro.transform.localScale = localScale;
        localScale = electro.transform.localScale;
        localScale.x += length * 0.05f;
        electro.transform.localScale = localScale;
        electro.transform.LookAt(startPos);
        var eulerAngles = electro.transform.localEulerAngles;
        eulerAngles.x += 90f;
        electro.transform.localEulerAngles = eulerAngles;
        Destroy(electro, 0.4f);
    }

    /// <summary>
    /// Collects the first num active enemies within range in list order, not the nearest, and skips
    /// except. It returns as soon as the array is full. The array always has num slots, and any it
    /// could not fill are null.
    /// </summary>
    public virtual GameObject[] Get_n_Monsters(Vector3 pos, float range, int num, GameObject except)
    {
        var length = enemy.length;
        var monsters = new GameObject[num];
        var count = 0;
        range *= range;
        for (var index = 0; index < length; ++index)
        {
            var gameObject = enemy[index] as GameObject;
            if (gameObject != except && gameObject && gameObject.activeInHierarchy)
            {
                var sqrMagnitude = (gameObject.transform.position - pos).sqrMagnitude;
                if (sqrMagnitude < range)
                {
                    monsters[count] = gameObject;
                    ++count;
                    if (count == num)
                        return monsters;
                }
            }
        }
        for (var index = count; index < num; ++index)
            monsters[index] = null;
        return monsters;
    }

    /// <summary>
    /// Uses the same forward-strip test as GetMonsterInFrontDist, always skips crawlers and sends
    /// Hit to every match. It always returns null.
    /// </summary>
    public virtual object HitMonsterInFrontDist(Vector3 pos, Vector3 dir, float range, float damage)
    {
        var length = enemy.length;
        range *= range;
        Vector3 side = dir;
        side.x = dir.z;
        side.z = -dir.x;
        var halfWidth = side * 0.8f;
        for (var index = 0; index < length; ++index)
        {
            var gameObject = enemy[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && gameObject.name != "c")
            {
                var v = gameObject.transform.position - pos;
                var sqrMagnitude = v.sqrMagnitude;
                if (sqrMagnitude < range && Vector3.Dot(v, dir) > 0f && Vector3.Dot(v - halfWidth, halfWidth) < 0f && Vector3.Dot(v + halfWidth, -halfWidth) < 0f)
                {
                    gameObject.SendMessage("Hit", new Vector4(pos.x, 0.0f, pos.z, damage));
                    // If the Hit handler removed this enemy, the swap-removal moved the last enemy
                    // into this slot. Stepping the index back makes the loop test that enemy, and
                    // refreshing length keeps the bound right: [A,B,C] with A dying becomes [C,B],
                    // and C is checked next.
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

    /// <summary>
    /// Same strip test as HitMonsterInFrontDist, but crawlers are included and each match receives
    /// SetFire with the damage.
    /// </summary>
    public virtual object SetFireMonsterInFrontDist(Vector3 pos, Vector3 dir, float range, float damage)
    {
        var length = enemy.length;
        range *= range;
        Vector3 side = dir;
        side.x = dir.z;
        side.z = -dir.x;
        var halfWidth = side * 0.8f;
        for (var index = 0; index < length; ++index)
        {
            var gameObject = enemy[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy)
            {
                var v = gameObject.transform.position - pos;
                var sqrMagnitude = v.sqrMagnitude;
                if (sqrMagnitude < range && Vector3.Dot(v, dir) > 0f && Vector3.Dot(v - halfWidth, halfWidth) < 0f && Vector3.Dot(v + halfWidth, -halfWidth) < 0f)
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

    /// <summary>
    /// Any bird in range wins outright: the first one in list order is returned, not the closest.
    /// Only when no bird qualifies does it fall back to GetNearestMonster.
    /// </summary>
    public virtual GameObject GetNearestBirdOrMonster(Vector3 pos, float range)
    {
        var sqrRange = range * range;
        var length = bird.length;
        for (var index = 0; index < length; ++index)
        {
            var gameObject = bird[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy)
            {
                var sqrMagnitude = (gameObject.transform.position - pos).sqrMagnitude;
                if (sqrMagnitude < sqrRange)
                    return gameObject;
            }
        }
        return GetNearestMonster(pos, range);
    }

    /// <summary>
    /// Starts from the nearest enemy, then lets birds and dogs replace it only when they are
    /// strictly closer. range is reused as the best squared distance: an enemy at 3 sets it to 9,
    /// and a bird at 2 (4) then takes over.
    /// </summary>
    public virtual GameObject GetNearestMonster(Vector3 pos, float range)
    {
        // GetNearestMonsterTower squares range itself, so the unsquared value is passed here.
        var nearest = GetNearestMonsterTower(pos, range);
        if (nearest)
            range = Vector3.SqrMagnitude(pos - nearest.transform.position);
        else
            range *= range;
        var birdLength = bird.length;
        for (var index = 0; index < birdLength; ++index)
        {
            var gameObject = bird[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy)
            {
                var sqrMagnitude = (gameObject.transform.position - pos).sqrMagnitude;
                if (sqrMagnitude < range)
                {
                    range = sqrMagnitude;
                    nearest = gameObject;
                }
            }
        }
        var dogLength = dog.length;
        for (var index = 0; index < dogLength; ++index)
        {
            var gameObject = dog[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy)
            {
                var sqrMagnitude = (gameObject.transform.position - pos).sqrMagnitude;
                if (sqrMagnitude < range)
                {
                    range = sqrMagnitude;
                    nearest = gameObject;
                }
            }
        }
        return nearest;
    }

    /// <summary>
    /// Like GetNearestMonster but without birds; when no dogs are registered it returns the enemy
    /// result directly.
    /// </summary>
    public virtual GameObject GetNearestMonsterGround(Vector3 pos, float range)
    {
        var nearest = GetNearestMonsterTower(pos, range);
        var length = dog.length;
        if (length < 1)
            return nearest;
        
        if (nearest)
            range = Vector3.SqrMagnitude(pos - nearest.transform.position);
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
                    nearest = gameObject;
                }
            }
        }
        return nearest;
    }

    /// <summary>
    /// Finds the true nearest active enemy within range by shrinking the squared bound on each
    /// closer hit; on equal distances the earlier entry stays.
    /// </summary>
    public virtual GameObject GetNearestMonsterTower(Vector3 pos, float range)
    {
        var length = enemy.length;
        GameObject nearest = null;
        range *= range;
        for (var index = 0; index < length; ++index)
        {
            var gameObject = enemy[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy)
            {
                var sqrMagnitude = (gameObject.transform.position - pos).sqrMagnitude;
                if (sqrMagnitude < range)
                {
                    range = sqrMagnitude;
                    nearest = gameObject;
                }
            }
        }
        return nearest;
    }

    /// <summary>
    /// First active non-crawler enemy within range, in list order.
    /// </summary>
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

    /// <summary>
    /// First active enemy within range, in list order, crawlers included; GetZombieInRange below
    /// runs the same test.
    /// </summary>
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

    /// <summary>
    /// Sends Hit to every active enemy, dog and bird inside the radius, which is squared once and
    /// shared by all three passes. Each list gets its own step-back when a handler shrinks it.
    /// </summary>
    public virtual void HitMonster(Vector3 pos, float range, float damage)
    {
        var enemyLength = enemy.length;
        range *= range;
        var enemyIndex = 0;
        while (enemyIndex < enemyLength)
        {
            var gameObject = enemy[enemyIndex] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && (gameObject.transform.position - pos).sqrMagnitude < range)
            {
                gameObject.SendMessage("Hit", new Vector4(pos.x, 0.0f, pos.z, damage));
                if (enemy.length != enemyLength)
                {
                    enemyLength = enemy.length;
                    --enemyIndex;
                }
            }
            ++enemyIndex;
        }
        var dogLength = dog.length;
        var dogIndex = 0;
        while (dogIndex < dogLength)
        {
            var gameObject = dog[dogIndex] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && (gameObject.transform.position - pos).sqrMagnitude < range)
            {
                gameObject.SendMessage("Hit", new Vector4(pos.x, 0.0f, pos.z, damage));
                if (dog.length != dogLength)
                {
                    dogLength = dog.length;
                    --dogIndex;
                }
            }
            ++dogIndex;
        }
        var birdLength = bird.length;
        var birdIndex = 0;
        while (birdIndex < birdLength)
        {
            var gameObject = bird[birdIndex] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && (gameObject.transform.position - pos).sqrMagnitude < range)
            {
                gameObject.SendMessage("Hit", new Vector4(pos.x, 0.0f, pos.z, damage));
                if (bird.length != birdLength)
                {
                    birdLength = bird.length;
                    --birdIndex;
                }
            }
            ++birdIndex;
        }
    }

    /// <summary>
    /// Enemies only; dogs and birds are not affected.
    /// </summary>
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

    /// <summary>
    /// Feeds enemies and dogs in range; birds are not included.
    /// </summary>
    public virtual void FeedMonster(Vector3 pos, float range, float feedTime)
    {
        range *= range;
        var enemyLength = enemy.length;
        var enemyIndex = 0;
        while (enemyIndex < enemyLength)
        {
            var gameObject = enemy[enemyIndex] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && (gameObject.transform.position - pos).sqrMagnitude < range)
            {
                gameObject.SendMessage("Feed", feedTime);
                if (enemy.length != enemyLength)
                {
                    enemyLength = enemy.length;
                    --enemyIndex;
                }
            }
            ++enemyIndex;
        }
        var dogLength = dog.length;
        var dogIndex = 0;
        while (dogIndex < dogLength)
        {
            var gameObject = dog[dogIndex] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && (gameObject.transform.position - pos).sqrMagnitude < range)
            {
                gameObject.SendMessage("Feed", feedTime);
                if (dog.length != dogLength)
                {
                    dogLength = dog.length;
                    --dogIndex;
                }
            }
            ++dogIndex;
        }
    }

    /// <summary>
    /// Sets fire to enemies and dogs in range; birds are not included.
    /// </summary>
    public virtual void SetFireMonster(Vector3 pos, float range, float damage)
    {
        var enemyLength = enemy.length;
        range *= range;
        var enemyIndex = 0;
        while (enemyIndex < enemyLength)
        {
            var gameObject = enemy[enemyIndex] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && (gameObject.transform.position - pos).sqrMagnitude < range)
            {
                gameObject.SendMessage("SetFire", damage);
                if (enemy.length != enemyLength)
                {
                    enemyLength = enemy.length;
                    --enemyIndex;
                }
            }
            ++enemyIndex;
        }
        var dogLength = dog.length;
        var dogIndex = 0;
        while (dogIndex < dogLength)
        {
            var gameObject = dog[dogIndex] as GameObject;
            if (gameObject && gameObject.activeInHierarchy && (gameObject.transform.position - pos).sqrMagnitude < range)
            {
                gameObject.SendMessage("SetFire", damage);
                if (dog.length != dogLength)
                {
                    dogLength = dog.length;
                    --dogIndex;
                }
            }
            ++dogIndex;
        }
    }

    /// <summary>
    /// Accepts only targets farther than hitRange and nearer than shootRange: with hitRange 3 and
    /// shootRange 10, a distance of 5 qualifies and 2 does not. Enemies are searched before dogs,
    /// so any qualifying enemy wins over a dog.
    /// </summary>
    public virtual GameObject FindTargetForBazooka(Vector3 pos, float shootRange, float hitRange)
    {
        var sqrShootRange = shootRange * shootRange;
        float sqrHitRange = hitRange * hitRange;
        var enemyLength = enemy.length;
        for (var index = 0; index < enemyLength; ++index)
        {
            var gameObject = enemy[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy)
            {
                var sqrMagnitude = (gameObject.transform.position - pos).sqrMagnitude;
                if (sqrMagnitude < sqrShootRange && sqrMagnitude > sqrHitRange)
                    return gameObject;
            }
        }
        var dogLength = dog.length;
        for (var index = 0; index < dogLength; ++index)
        {
            var gameObject = dog[index] as GameObject;
            if (gameObject && gameObject.activeInHierarchy)
            {
                var sqrMagnitude = (gameObject.transform.position - pos).sqrMagnitude;
                if (sqrMagnitude < sqrShootRange && sqrMagnitude > sqrHitRange)
                    return gameObject;
            }
        }
        return null;
    }
}
