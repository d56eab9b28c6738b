/*
 * A ranged enemy whose shot starts a coroutine that fires a three-round burst. Each round gets its
 * own random spread and uses the aim point's position and angle at that moment.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class BurstTrooper : Enemy
{
    protected override void setIndValues()
    {
        indSight = 1f;
        indHealth = 5;
        indSpeed = 1f;
        indFireRate = 0.8f;
        indSpread = 0.1f;
        indBulletSpeed = 1.2f;
        weaponName = "burst";
    }
    protected override void shoot()
    {
        // The wait comes before every round, the first included. At a level fire rate of 2, each
        // round waits 0.1 / 2 = 0.05 seconds.
        StartCoroutine(burstFire(3, 0.1f / levelInfo.getEnemyFireRate()));
    }

    IEnumerator burstFire(int bullets, float time)
    {
        for (int i = 0; i < bullets; i++)
        {
            yield return new WaitForSeconds(time);
            float range = Mathf.Clamp01(levelInfo.getEnemySpread()) * indSpread;
            // With a level spread of 1, range is 0.1 and the angle falls within ±4.5 degrees of
            // the aim.
            float angle = (Random.value - 0.5f) * range * 90;
            Quaternion rot = new Quaternion();
            rot.eulerAngles = aimObject.eulerAngles + new Vector3(0f, 0f, angle);

            bulletPool.spawnFromPool("EnemyBullet", aimObject.position, levelInfo.getEnemyBulletSpeed() * indBulletSpeed, rot);
            GameObject obj = Instantiate(blasterEffectPrefab, aimObject.position, aimObject.rotation);
            obj.transform.Rotate(new Vector3(0f, 0f, 90f));
            // The muzzle flash is nudged along its own rotated axes to sit at the barrel's tip.
            obj.transform.position += obj.transform.up * (-0.1f) + obj.transform.right * 0.2f;
            Destroy(obj, 0.15f);
            blasterAnimator.Play(weaponName);
            SoundManager.Instance.playSound(SoundManager.Sound.enemyLaser, transform.position);
        }
    }
}
