/*
 * Sizes an enemy's three hit-area transforms, a body with an arm on each side, along local X.
 * Widths come from the DataStorageEnemy entry matching the serialized enemy type. They are applied
 * in Awake unless a caller has already set them, and the arms are then placed flush against the
 * body's edges. MakeCenterOnlyCollider instead folds both arm widths into the body.
 */
using System.Linq;
using UnityEngine;
using DallaVo.DataManagement;

public class BodyEnemyHitAreas : MonoBehaviour
{
    [SerializeField]
    private Enemy.EnemyType enemyType = default;

    [SerializeField]
    private Transform bodyTransform = null;
    [SerializeField]
    private Transform leftArmTransform = null;
    [SerializeField]
    private Transform rightArmTransform = null;

    private bool hasSetScales;

    [SerializeField]
    private ApplicationDataStorage applicationDataStorage = null;

    DataStorageEnemy RelevantEnemyDataStorage
    {
        // First throws if no stored entry has this enemy type.
        get { return applicationDataStorage.GetDataStorage<DataStorageEnemy>().First(enemyData => enemyData.enemyType == enemyType); }
    }

    private void Awake()
    {
        // A call to SetBodyAreaScale or MakeCenterOnlyCollider made before Awake keeps its values
        // instead of being overwritten from data.
        if (!hasSetScales)
        {
            SetBodyAreaScaleFromData();
        }
    }

    public void SetBodyAreaScaleFromData()
    {
        DataStorageEnemy dataInfo = RelevantEnemyDataStorage;

        SetBodyAreaScale(dataInfo.bodyScale, dataInfo.armScale);
    }

    public void SetBodyAreaScale(float bodyScale, float armScale)
    {
        bodyTransform.localScale = new Vector3(bodyScale, bodyTransform.localScale.y, bodyTransform.localScale.z);
        leftArmTransform.localScale = new Vector3(armScale, leftArmTransform.localScale.y, leftArmTransform.localScale.z);
        rightArmTransform.localScale = new Vector3(armScale, rightArmTransform.localScale.y, rightArmTransform.localScale.z);

        // Each arm's center sits half the body width plus half the arm width from the middle; body
        // 2 and arm 0.5 give an offset of 1.25.
        float armXOffset = (bodyTransform.localScale.x * 0.5f) + (armScale * 0.5f);
        leftArmTransform.localPosition = new Vector3(-armXOffset, leftArmTransform.localPosition.y, leftArmTransform.localPosition.z);
        rightArmTransform.localPosition = new Vector3(armXOffset, rightArmTransform.localPosition.y, rightArmTransform.localPosition.z);

        hasSetScales = true;
    }

    public void MakeCenterOnlyCollider()
    {
        // Arm positions are left as they were; a body of 2 with arms of 0.5 each becomes a body of
        // width 3, and both arms drop to width 0.
        bodyTransform.localScale = new Vector3(bodyTransform.localScale.x + leftArmTransform.localScale.x + rightArmTransform.localScale.x, bodyTransform.localScale.y, bodyTransform.localScale.z);
        leftArmTransform.localScale = new Vector3(0f, leftArmTransform.localScale.y, leftArmTransform.localScale.z);
        rightArmTransform.localScale = new Vector3(0f, rightArmTransform.localScale.y, rightArmTransform.localScale.z);

        hasSetScales = true;
    }
}
