/*
 * Orients and animates a character group from its own movement. Each frame it turns the character
 * toward its direction of travel, tilts it, and pushes the run and work flags to the Animator. In
 * LateUpdate it sets its depth from its height through PlaneProj.
 */
using UnityEngine;

#pragma warning disable 414

[ExecuteInEditMode]
public class CharacterGroup : MonoBehaviour
{
    [Header("TRANSFORM")]

    [Space(6)] public Transform characterTilt;
    [Range(0f, 30f)] public int tilt = 20;
    float currentTilt;
    public bool automateTilt;

    [Space(6)] public Transform character;
    public Animator characterAnimator;
    public float characterRotation, rotationLerpRate = 1f;

    float targetCharacterRotation;
    Vector2 characterPos, previousCharacterPos;

    [Header("ANIMATOR PARAMETERS")]

    [Space(6)] public bool run;
    public bool work;

    void Start()
    {
        previousCharacterPos = characterPos = transform.position;
    }

    void Update()
    {
        if (characterTilt && character)
        {
            CharacterOrientation();
        }
        else
        {
            return;
        }

        CalculateCharacterRotation();
        LerpCharacterRotation();
        if (characterAnimator)
        {
            UpdateAnimatorParameters();
        }
    }

    void LateUpdate()
    {
        SetZPos();
    }

    void SetZPos()
    {
        Vector3 pos = transform.position;
        pos.z = ELRENOR.Singleton<PlaneProj>.Instance.Z(pos.y);
        transform.position = pos;
    }

    void CharacterOrientation()
    {
        currentTilt = automateTilt ? AutomateTilt() : -tilt;
        characterTilt.localRotation = Quaternion.Euler(currentTilt, 0f, 0f);
        character.localRotation = Quaternion.Euler(0f, characterRotation, 0f);
    }

    float AutomateTilt()
    {
        // Tilt scales with |sin(rotation)|: with tilt 20, a rotation of 30 gives -10, 90 gives the
        // full -20, and 0 or 180 gives none.
        return Mathf.Abs(Mathf.Sin(Mathf.Deg2Rad * characterRotation)) * -tilt;
    }

    void CalculateCharacterRotation()
    {
        characterPos = transform.position;
        if (characterPos == previousCharacterPos)
        {
            // When the group has not moved since the last change, the target is 180 degrees and
            // the previous position is kept.
            targetCharacterRotation = 180f;
            return;
        }

        Vector2 direction = characterPos - previousCharacterPos;
        int reverse = direction.x > 0 ? 1 : -1;

        // Angle from +Y to the motion, signed by X: right (1,0) gives 90, left gives -90, up gives
        // 0, and straight down gives -180.
        targetCharacterRotation = Vector2.Angle(Vector2.up, direction) * reverse;
        previousCharacterPos = characterPos;
    }

    void LerpCharacterRotation()
    {
        // LerpAngle takes the short way round, so 170 to -170 passes through 180.
        characterRotation = Mathf.LerpAngle(characterRotation, targetCharacterRotation, Time.deltaTime * rotationLerpRate);
    }

    void UpdateAnimatorParameters()
    {
        characterAnimator.SetBool("run", run);
        characterAnimator.SetBool("work", work);
    }
}
