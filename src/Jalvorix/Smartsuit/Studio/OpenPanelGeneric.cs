using System;
using NorreNix;
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;


namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(Button))]
    public class OpenPanelGeneric : MonoBehaviour {
	
	    public string panelName;
	
	    void Start (){
		
		    global::Studio.Scripts.Definitions.Performance.PerformanceExtensions.GetComponentPerformance<Button>(this).onClick.AddListener(OpenPanel);
	    }

	    /// <summary>
	    /// Resolution order is the full string, then the part before the first comma, then a scan
	    /// of every loaded assembly for a matching FullName; e.g. "A.B.Panel, Asm" falls back to
	    /// "A.B.Panel". Returns null if nothing matches.
	    /// </summary>
	    static Type FindFlexibleType( string type ) {
		
		    string typeName = type.Split(new char[] {','})[0];
		
		    Type foundType = Type.GetType( type );
		
		    if(foundType == null) {
			
			    // Type.GetType with a bare name finds only types in the calling assembly or
			    // mscorlib, hence the assembly scan that follows.
			    foundType = Type.GetType( typeName );
		    }
		
		    if(foundType == null) {
			
			    foreach(System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()){
				
				    foreach( Type assemblyType in assembly.GetTypes() ){
					
					    if( assemblyType.FullName == typeName )
						    return assemblyType;
				    }
			
			    }
		    }
		
		    return foundType;
        }

	    void OpenPanel() {
		
		    Type panelType = FindFlexibleType(panelName);
		
		    System.Reflection.MethodInfo[] methods = panelType.GetMethods();
		
		    global::System.Reflection.MethodInfo showPanelMethod = null;
		
		    StudioPanel panel;
		
		    foreach(System.Reflection.MethodInfo method in methods) {
			
			    // If several methods qualify, the last parameterless ShowPanel found is kept.
			    if( method.Name == "ShowPanel" && method.GetParameters().Length == 0) {
				    showPanelMethod = method;
			    }
		    }
		
		    // GetValue(null) reads the static field.
		    panel = ((StudioPanel) (panelType.GetField("I").GetValue(null)));
		
		    showPanelMethod.Invoke(panel, new object[]{});
	    }
    }

}
