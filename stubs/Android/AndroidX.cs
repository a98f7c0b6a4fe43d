// Stands in for AndroidX.AppCompat.App (Xamarin.AndroidX.AppCompat): the activity base class.
namespace AndroidX.AppCompat.App;

public class AppCompatActivity : Android.App.Activity
{
}
