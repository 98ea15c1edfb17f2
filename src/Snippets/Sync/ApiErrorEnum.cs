namespace Snippets.Sync {
    /// <summary>
    /// таблица с ErrorCode в API
    /// для обработки $Error["ErrorCode"] при ответах на запросы.
    /// </summary>
    internal enum ApiErrorEnum {
        /// <summary>
        /// Неопределенная ошибка при работе с API
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// returned in API call, if requested object is not found by ID.
        /// </summary>
        ObjectNotFound = 1001,

        /// <summary>
        /// returned in create and update API calls, if the input data is incorrect.
        /// </summary>
        BadInputData = 1010,

        /// <summary>
        /// returned in create or update operations, if some required attribute is missing.
        /// </summary>
        MissingRequiredAttribute = 1011,

        /// <summary>
        /// returned in update and create operations, when given input value has a bad format or value.
        /// </summary>
        BadInputValue = 1012,

        /// <summary>
        /// in create operation, if you are trying to create an object having dependency to another object by its ID, and the object with given ID is not found in database.
        /// </summary>
        ReferencingObjectNotFound = 1013,

        /// <summary>
        /// if you are trying to update or set attribute value, while it's read-only and can be populated by system.
        /// </summary>
        AttributeReadOnly = 1014,

        /// <summary>
        /// if request is not authenticated to perform the requested operation.
        /// </summary>
        NotAuthenticated = 1401,
    }
}
