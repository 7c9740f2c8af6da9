// Stand-in for FireSharp: MainPage names its three namespaces and calls nothing in them.
namespace FireSharp { public class FirebaseClient { } }
namespace FireSharp.Config { public class FirebaseConfig { } }
namespace FireSharp.Response { public class FirebaseResponse { } }
