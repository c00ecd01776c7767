/*
 * Attribute that carries a list of types given as its constructor arguments.
 */
using System;
using UnityEngine;
namespace DallaVo.Ui
{
    public class UiDataStorageNodeFilterAttribute : PropertyAttribute
    {
        public readonly Type[] TypeList;
        public UiDataStorageNodeFilterAttribute(params Type[] filterTypeList)
        {
            this.TypeList = filterTypeList;
        }
    }
}
