#pragma warning disable 1591

namespace cyrabex.My {
    
    
    /// <summary>
    /// MyApplication 拡張機能を実装します。
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "10.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal class MyApplication : Microsoft.VisualBasic.ApplicationServices.ConsoleApplicationBase {
        
        public MyApplication() {
        }
    }
}

#pragma warning restore 1591
