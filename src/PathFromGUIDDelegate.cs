// method to call to map guid to a system resource path
public delegate string PathFromGUIDDelegate(string path);
