/*
 * Declares the contract for things that take damage from a given unit and can report whether they
 * are alive.
 */
using UnityEngine;

interface IDamageable
{
    void TakeDamage(Transform unit, float damage);
    bool isAlive();
}
