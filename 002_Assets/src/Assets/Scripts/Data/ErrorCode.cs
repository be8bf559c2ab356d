/*
 * Result codes with explicit values: negatives report server or database failures, 0 is success,
 * and positives name request, payment, account or file problems in grouped ranges. Because every
 * member is numbered explicitly, reordering members keeps their numbers, while changing a number
 * changes which member an integer cast resolves to.
 */
namespace Assets.Scripts.Data
{
	public enum ErrorCode
	{
        /// <summary>
        /// -10 to -6 cover query and implementation failures; -5 to -2 have no member.
        /// </summary>
        NotImplemented = -10,
        DynamoDBQueryError = -9,
        MongoDBQueryError = -8,
        MySqlDBQueryError = -7,
        RedisDBQueryError = -6,

        InternalServerError = -1,
        OK = 0,

        MissingUserData = 1,
        InvalidUserSession = 2,
        MissingUserId = 3,
        MissingDeviceType = 4,
        MissingDeviceUniqueId = 5,
        InvalidDeviceUniqueId = 6,
        MissingDeviceToken = 7,
        MissingUserName = 8,
        MissingUserEmail = 9,
        MissingPlatformUserId = 10,
        /// <summary>
        /// Values 11 to 13 are skipped, so casting them yields an unnamed value.
        /// </summary>
        MissingClientVersion = 14,
        MissingParameter = 15,
        CheatingIsBad = 16,
        NotEnoughBudget = 17,
        NotEnoughEnergy = 18,
        NotEnoughMiniGameRight = 19,
        InvalidPassword = 20,
        DailyRewardAlreadyClaimed = 21,
        HourlyBonusAlreadyClaimed = 22,

        /// <summary>
        /// Values 31 to 63 cover receipts and payment checks, with Apple and Google sub-ranges.
        /// </summary>
        MissingReceiptData = 31,
        InvalidReceiptData = 32,
        MissingReceiptSignature = 33,
        MissingProductType = 34,
        MissingPaymentAmount = 35,
        MissingCurrencyCode = 36,
        MissingPaymentID = 37,
        MissingPaymentQuantity = 38,
        MissingProductList = 39,
        InvalidProductList = 40,
        InvalidStoreProduct = 41,
        VerifyIOSPaymentFailed = 42,
        VerifyAndroidPaymentFailed = 43,
        VerifyFacebookPaymentFailed = 44,
        VerifyProductsFailed = 45,
        MissingTransactionID = 46,
        AppleMissingIAPReceipt = 47,
        AppleMissingProductID = 48,
        AppleInvalidProductID = 49,
        AppleInvalidReceipt = 50,

        GoogleInvalidReceipt = 51,
        GoogleMissingIABReceipt = 52,
        GoogleMissingSignature = 53,
        GoogleMissingProductID = 54,
        GoogleInvalidProductID = 55,

        PaymentDataUnavailable = 56,
        MissingPaymentSecret = 57,
        InvalidPaymentSecret = 58,
        PaymentMissingUserID = 59,
        PaymentMissingGameID = 60,
        PaymentInvalidGameID = 61,
        PaymentValidationFailed = 62,
        PaymentIneligibleProduct = 63,

        /// <summary>
        /// Values 71 to 73 concern linking an account with Facebook.
        /// </summary>
        AlreadyConnectedWithFacebook = 71,
        ConvertAccountToFacebookFailed = 72,
        ConvertFacebookToAccountFailed = 73,

        /// <summary>
        /// Values 150 to 160 cover secrets, file name and data, version and storage responses.
        /// </summary>
        MissingZenvizaSecret = 150,
        InvalidZenvizaSecret = 151,
        MissingFileName = 155,
        InvalidFileName = 156,
        MissingFileData = 157,
        InvalidFileData = 158,
        MissingVersion = 159,
        MissingResponseFromS3BucketServer = 160,

        /// <summary>
        /// 200 and 210 sit apart from the rest, leaving the gap unnamed.
        /// </summary>
        UsernameAlreadyOwned = 200,
        UserNotRegistered = 210,
	}
}
