/// <summary>
/// Static wrappers that call static void Java methods through Unity's AndroidJNI. Each method looks
/// up a Java class and a static method ID by name and JNI signature, builds a jvalue array of Java
/// strings, and makes the call. Some methods target the class returned by GetIAPPtr and take no
/// arguments. Others use a launcher class whose InCommand method takes a command name and an
/// argument string, so several features share that one Java entry point.
/// </summary>
public class CGlucnIAPInterface
{
    /// <summary>
    /// Holds the class reference from the latest GetIAPPtr call; it starts as zero and is
    /// overwritten on each call.
    /// </summary>
    public static System.IntPtr m_AndroidClass = System.IntPtr.Zero;
    public static System.IntPtr GetIAPPtr()
    {
        // The class is looked up again on every call rather than reusing the stored value.
        m_AndroidClass = UnityEngine.AndroidJNI.FindClass("com.zenmetor.android.glucnIAP.GlucnIAP");
        return m_AndroidClass;
    }

    public static void BuyProduct(string pruductId)
    {		
		UnityEngine.Debug.Log("[sam.reed] buy product " + pruductId);
		System.IntPtr m_class = UnityEngine.AndroidJNI.FindClass ("com.zenmetor.plugins.AUnityInstaller.UnityLauncher");            
		// The JNI signature names two String parameters and a void return, so the argument array
		// below must hold exactly two strings.
		System.IntPtr method_BuyProduct = UnityEngine.AndroidJNI.GetStaticMethodID (m_class, "InCommand", "(Ljava/lang/String;Ljava/lang/String;)V"); 

		UnityEngine.jvalue[] parameters = new UnityEngine.jvalue[2];
		parameters[0] = new UnityEngine.jvalue();	
		// The first argument is the command name that InCommand receives.
		parameters[0].l = UnityEngine.AndroidJNI.NewStringUTF("BuyProduct");
		
		parameters[1] = new UnityEngine.jvalue();
		// The second argument carries the product id as a Java string.
		parameters[1].l = UnityEngine.AndroidJNI.NewStringUTF(pruductId);
		
		UnityEngine.AndroidJNI.CallStaticVoidMethod(m_class, method_BuyProduct, parameters);
    }

    public static void BuyProduct(string pruductId,string strHc,string strSc)
    {
        // The three arguments go in the order product id, strHc, strSc, matching the three String
        // parameters of BuyDynamicProduct's signature.
        UnityEngine.jvalue[] parameters = new UnityEngine.jvalue[3];
        parameters[0] = new UnityEngine.jvalue();

        parameters[0].l = UnityEngine.AndroidJNI.NewStringUTF(pruductId);

        parameters[1] = new UnityEngine.jvalue();
        parameters[1].l = UnityEngine.AndroidJNI.NewStringUTF(strHc);

        parameters[2] = new UnityEngine.jvalue();
        parameters[2].l = UnityEngine.AndroidJNI.NewStringUTF(strSc);

        // The arguments are built before the class lookup; the call itself only needs both ready
        // by the final line.
        System.IntPtr m_class = UnityEngine.AndroidJNI.FindClass("com.zenmetor.plugins.AUnityInstaller.UnityLauncher");

        System.IntPtr method_BuyProduct = UnityEngine.AndroidJNI.GetStaticMethodID(m_class, "BuyDynamicProduct", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V"); 

        UnityEngine.AndroidJNI.CallStaticVoidMethod(m_class, method_BuyProduct, parameters);
    }

    public static void ViewMoreGame()
    {
        System.IntPtr m_class = GetIAPPtr();
        System.IntPtr method_ViewMoreGame = UnityEngine.AndroidJNI.GetStaticMethodID(m_class, "ViewMoreGame", "()V");

        // An empty array is passed because the "()V" signature takes no arguments.
        UnityEngine.jvalue[] parameters = new UnityEngine.jvalue[0];
        UnityEngine.AndroidJNI.CallStaticVoidMethod(m_class, method_ViewMoreGame, parameters);
    }

    public static void GiftRequest()
    {
        System.IntPtr m_class = UnityEngine.AndroidJNI.FindClass("com.zenmetor.plugins.AUnityInstaller.UnityLauncher");
        System.IntPtr method_BuyProduct = UnityEngine.AndroidJNI.GetStaticMethodID(m_class, "InCommand", "(Ljava/lang/String;Ljava/lang/String;)V");

        UnityEngine.jvalue[] parameters = new UnityEngine.jvalue[2];
        parameters[0] = new UnityEngine.jvalue();
        // Sends the StartSendGoods command through InCommand.
        parameters[0].l = UnityEngine.AndroidJNI.NewStringUTF("StartSendGoods");

        parameters[1] = new UnityEngine.jvalue();
        // An empty string is still passed because InCommand's signature requires two strings.
        parameters[1].l = UnityEngine.AndroidJNI.NewStringUTF("");

        UnityEngine.AndroidJNI.CallStaticVoidMethod(m_class, method_BuyProduct, parameters);
    }

    public static void ExitGame()
    {
        System.IntPtr m_class = GetIAPPtr();
        System.IntPtr method_ExitGame = UnityEngine.AndroidJNI.GetStaticMethodID(m_class, "ExitGame", "()V");

        UnityEngine.jvalue[] parameters = new UnityEngine.jvalue[0];
        UnityEngine.AndroidJNI.CallStaticVoidMethod(m_class, method_ExitGame, parameters);
    }

    public static void CheckBgMusic()
    {
        System.IntPtr m_class = GetIAPPtr();
        // Looked up on the GetIAPPtr class with a no-argument signature, like ViewMoreGame and
        // ExitGame.
        System.IntPtr method_CheckSDKBeginMusicSeting = UnityEngine.AndroidJNI.GetStaticMethodID(m_class, "CheckSDKBeginMusicSeting", "()V");

        UnityEngine.jvalue[] parameters = new UnityEngine.jvalue[0];
        UnityEngine.AndroidJNI.CallStaticVoidMethod(m_class, method_CheckSDKBeginMusicSeting, parameters);
    }

    public static void PopupFriends()
    {
        System.IntPtr m_class = UnityEngine.AndroidJNI.FindClass("com.zenmetor.plugins.AUnityInstaller.UnityLauncher");
        System.IntPtr method_PopupFriends = UnityEngine.AndroidJNI.GetStaticMethodID(m_class, "InCommand", "(Ljava/lang/String;Ljava/lang/String;)V");

        UnityEngine.jvalue[] parameters = new UnityEngine.jvalue[2];
        parameters[0] = new UnityEngine.jvalue();
        // Sends the PopupFriends command with an empty argument.
        parameters[0].l = UnityEngine.AndroidJNI.NewStringUTF("PopupFriends");

        parameters[1] = new UnityEngine.jvalue();
        parameters[1].l = UnityEngine.AndroidJNI.NewStringUTF("");

        UnityEngine.AndroidJNI.CallStaticVoidMethod(m_class, method_PopupFriends, parameters);
    }

    public static void sendMyFriends(string str)
    {
        System.IntPtr m_class = UnityEngine.AndroidJNI.FindClass("com.zenmetor.plugins.AUnityInstaller.UnityLauncher");
        System.IntPtr method_ReadFriendRecv = UnityEngine.AndroidJNI.GetStaticMethodID(m_class, "InCommand", "(Ljava/lang/String;Ljava/lang/String;)V");

        UnityEngine.jvalue[] parameters = new UnityEngine.jvalue[2];
        parameters[0] = new UnityEngine.jvalue();
        // Sends the ReadFriendRecv command with the caller's string as its argument.
        parameters[0].l = UnityEngine.AndroidJNI.NewStringUTF("ReadFriendRecv");

        parameters[1] = new UnityEngine.jvalue();
        parameters[1].l = UnityEngine.AndroidJNI.NewStringUTF(str);

        UnityEngine.AndroidJNI.CallStaticVoidMethod(m_class, method_ReadFriendRecv, parameters);
    }

    public static void searchProduct()
    {
        System.IntPtr m_class = UnityEngine.AndroidJNI.FindClass("com.zenmetor.plugins.AUnityInstaller.UnityLauncher");
        System.IntPtr method_searchProduct = UnityEngine.AndroidJNI.GetStaticMethodID(m_class, "InCommand", "(Ljava/lang/String;Ljava/lang/String;)V");

        UnityEngine.jvalue[] parameters = new UnityEngine.jvalue[2];
        parameters[0] = new UnityEngine.jvalue();
        // Command text passed to InCommand exactly as written, with an empty argument.
        parameters[0].l = UnityEngine.AndroidJNI.NewStringUTF("seachProduct");

        parameters[1] = new UnityEngine.jvalue();
        parameters[1].l = UnityEngine.AndroidJNI.NewStringUTF("");

        UnityEngine.AndroidJNI.CallStaticVoidMethod(m_class, method_searchProduct, parameters);
    }
}
