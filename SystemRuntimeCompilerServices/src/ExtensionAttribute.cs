namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// 声明扩展方法
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ExtensionAttribute : Attribute
    {
        /// <summary>
        /// 实例化扩展属性
        /// </summary>
        public ExtensionAttribute()
        {
        }
    }
}
