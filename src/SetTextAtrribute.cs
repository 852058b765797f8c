public class SetTextAtrribute
{
}
