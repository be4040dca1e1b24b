/*
 * Gives typed access to the assembly's embedded resources. ResourceManager creates one manager on
 * first access, for the resource set named after this class, and reuses it afterwards. Culture,
 * when set, is passed to every lookup; when it is null, the manager uses the thread's current UI
 * culture. The bitmap property fetches its entry by name through that manager and casts it to
 * Bitmap, and FormWarn shows that bitmap as its picture background.
 */
namespace FirstCorrect_GUI.Properties
{

    //此类是由 StronglyTypedResourceBuilder
    //类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
    //若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
    //(以 /str 作为命令选项)，或重新生成 VS 项目。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal partial class Resources
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        /// <summary>
        ///返回此类使用的缓存的 ResourceManager 实例。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Creation happens on first access only, and later calls return the stored
                // manager.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FirstCorrect_GUI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///  使用此强类型资源类，为所有资源查找
        ///  重写当前线程的 CurrentUICulture 属性。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///  查找 System.Drawing.Bitmap 类型的本地化资源。
        /// </summary>
        internal static System.Drawing.Bitmap _2fe1758fbde0a30993f007a47f494277
        {
            get
            {
                // GetObject returns null for a missing entry, and the cast then yields null
                // instead of throwing.
                object obj = ResourceManager.GetObject("2fe1758fbde0a30993f007a47f494277", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
