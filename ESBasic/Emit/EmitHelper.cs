/*
 * Turns a method's parameters into the Type array that reflection-emit APIs expect when defining a
 * matching method. Types follow declaration order, and ref or out parameters come through as their
 * by-reference types.
 */
using System;
using System.Reflection;

namespace ESBasic.Emit
{
    public static class EmitHelper
    {
        /// <summary>
        /// 方法各参数的类型，按声明顺序，用于 TypeBuilder.DefineMethod 重写该方法。
        /// </summary>
        public static Type[] GetParametersType(MethodInfo method)
        {
            ParameterInfo[] paras = method.GetParameters();
            Type[] types = new Type[paras.Length];
            for (int i = 0; i < paras.Length; i++)
            {
                types[i] = paras[i].ParameterType;
            }
            return types;
        }
    }
}
