using UnityEngine;

/// <summary>
/// The version is static, so it can be read without an instance of this component.
/// </summary>
public class BuildVersion : MonoBehaviour
{

	//[IMPORTANT] every build that goes to Test (regardless where from) must get a versionName + increased number
 public static string versionNumber = "1.0.7"; 
}
