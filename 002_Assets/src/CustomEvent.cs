/// <summary>
/// Empty marker event types that share an empty CustomEvent base; only their type tells them apart.
/// </summary>
public class PurchaseFail : CustomEvent
{
}

public class PurchaseSuccess : CustomEvent
{
}

public class AdRewarded : CustomEvent
{
}

public class CustomEvent
{
}
