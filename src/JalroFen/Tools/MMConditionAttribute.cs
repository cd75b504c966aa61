using System;
using UnityEngine;

namespace JalroFen.Tools
{
    /// <summary>
    /// Use this attribute to make a field show up in the inspector when the specified boolean is set
    /// to true, and hide otherwise.
    /// In the specified path, specify the name of the boolean field
    /// </summary>
    [AttributeUsage(AttributeTargets.Field
                    | AttributeTargets.Class
                    | AttributeTargets.Property
                    | AttributeTargets.Struct,
        Inherited = true)]
    public class MMConditionAttribute : PropertyAttribute
    {
        /// <summary>
        /// Name of the bool member the condition is checked against.
        /// </summary>
        public string ConditionBoolean = "";

        /// <summary>
        /// Comes from hideInInspector in the two- and three-argument constructors; the one-argument
        /// constructor sets it false.
        /// </summary>
        public bool Hidden = false;

        /// <summary>
        /// Only the three-argument constructor can set this to true; the other two leave it false.
        /// </summary>
        public bool Negative = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="MMConditionAttribute"/> class.
        /// </summary>
        /// <param name="conditionBoolean">Condition boolean.</param>
        public MMConditionAttribute(string conditionBoolean)
        {
            ConditionBoolean = conditionBoolean;
            // Negative keeps its default of false here.
            Hidden = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MMConditionAttribute"/> class.
        /// </summary>
        /// <param name="conditionBoolean">Condition boolean.</param>
        /// <param name="hideInInspector">If set to <c>true</c> hide in inspector.</param>
        public MMConditionAttribute(string conditionBoolean, bool hideInInspector)
        {
            ConditionBoolean = conditionBoolean;
            Hidden = hideInInspector;
            Negative = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MMConditionAttribute"/> class.
        /// </summary>
        /// <param name="conditionBoolean">Condition boolean.</param>
        /// <param name="hideInInspector">If set to <c>true</c> hide in inspector.</param>
        /// <param name="negative">If set to <c>true</c> negative.</param>
        public MMConditionAttribute(string conditionBoolean, bool hideInInspector, bool negative)
        {
            ConditionBoolean = conditionBoolean;
            Hidden = hideInInspector;
            Negative = negative;
        }
    }
}
