using System.Text;
using Dramevio.Common.Localization;

namespace Dramevio.Common.Localization
{
    /// <summary>
    /// Содержит локализованные строки, которые используются в разных местах приложения
    /// Строки, которые слишком специфичны для определенного класса должны быть в 
    /// соответстсующем классе
    /// </summary>
    public static class CommonLocalization
    {
        #region Keys
        #region SimpleMessagesKeys

        /// <summary>
        /// Кнопка "Ок"
        /// </summary>
        private const string OK_KEY = "ok";

        /// <summary>
        ///  Кнопка "Да"
        /// </summary>
        private const string YES_KEY = "yes";

        /// <summary>
        ///  Кнопка "Нет"
        /// </summary>
        private const string NO_KEY = "no";

        /// <summary>
        ///  Кнопка "Отмена"
        /// </summary>
        private const string CANCEL_KEY = "cancel";

        /// <summary>
        /// Кнопка Приобрести
        /// </summary>
        private const string PURCHASE_KEY = "purchase";

        /// <summary>
        /// Кнопка Приобретение S умплешно
        /// </summary>
        private const string PURCHASE_SUCESS_KEY = "PurchaseThanksgiving";

        /// <summary>
        /// Кнопка Приобретение Не успешно
        /// </summary>
        private const string PURCHASE_FAIL_KEY = "PurchaseFailed";

        /// <summary>
        /// Покупка не возможна, так как у пользователя не нстройиленны магазины
        /// </summary>
        private const string PURCHASE_NOTAVAILABLE_KEY = "NoPurchaseAvailable";

        /// <summary>
        /// Кнопка Восстановить покупки
        /// </summary>
        private const string PURCHASE_RESTORE_KEY = "RestoreInAppPurchases";

        /// <summary>
        /// Кнопка Скачать пакет
        /// </summary>
        private const string DOWNLOAD_PACKAGE_KEY = "PreloadMessage";

        /// <summary>
        /// Кнопка "Завершить"
        /// </summary>
        private const string COMPLETE_KEY = "complete";

        /// <summary>
        /// Кнопка "Продолжить
        /// </summary>
        private const string CONTINUE_KEY = "continue";

        /// <summary>
        /// "Отличный результат! Вы справились с этим заданием!" сообщение показываемое после удачного завершена квиза
        /// </summary>
        private const string DLG_EXCELLENT_KEY = "dlg-excellent";

        /// <summary>
        /// Key of one of the quiz result messages, alongside the excellent, good and poor keys.
        /// </summary>
        private const string DLG_FAIR_KEY = "dlg-fair";

        /// <summary>
        /// Key of one of the quiz result messages, alongside the excellent, fair and poor keys.
        /// </summary>
        private const string DLG_GOOD_KEY = "dlg-good";

        /// <summary>
        /// "Не отчаивайтесь! Старайтесь произносить еще более четкие!"
        /// </summary>
        private const string DLG_POOR_KEY = "dlg-poor";

        /// <summary>
        /// "Вы не ввели email или пароль"
        /// </summary>
        private const string EMPTY_PASS_LOGIN_KEY = "lgn-entr-dbl";

        /// <summary>
        /// "Нажмите ДОБАВИТЬ для подтверждения пароля"
        /// </summary>
        private const string EMPTY_PASS_KEY = "lgn-entr-pswr";

        /// <summary>
        /// "Пользователь не ввел имя"
        /// </summary>
        private const string EMPTY_LOGIN_KEY = "lgn-entr-usrn";

        /// <summary>
        /// Выход из приложения
        /// </summary>
        private const string EXIT_FROM_APP_KEY = "ext-frm-app";

        /// <summary>
        ///  Вернуться в меню
        /// </summary>
        private const string EXIT_TO_MENU_KEY = "ext-to-menu";

        /// <summary>
        /// Данный урок заблокирован
        /// </summary>
        private const string LESSON_LOCKED_KEY = "lsn-locked";

        /// <summary>
        /// Key of the message read through LessonNotOwned.
        /// </summary>
        private const string LESSON_NOT_OWNED_KEY = "lsn-not-owned";

        /// <summary>
        /// Key of the message read through LessonNotAchieved.
        /// </summary>
        private const string LESSON_NOT_ACHIEVED_KEY = "lsn-not-achieved";

        /// <summary>
        /// Главное Меню
        /// </summary>
        public const string MAIN_MENU_KEY = "lgn-mnmn";

        /// <summary>
        /// Галлерея видео
        /// </summary>
        public const string VIDEO_GALLERY_KEY = "sltr-gllr";

        /// <summary>
        /// Профиль
        /// </summary>
        public const string PROFILE_KEY = "prflHdr";

        /// <summary>
        /// This constant is public, unlike most keys here, so other code can pass it to the
        /// localization lookup directly.
        /// </summary>
        public const string FEEDBACK_KEY = "Feedback";

        /// <summary>
        /// Настройки
        /// </summary>
        public const string SETTINGS_KEY = "lgn-sttg";

        #endregion

        #region Error message keys

        /// <summary>
        /// "Произошла ошибка. Попробуйте запустить игру позже."
        /// </summary>
        private const string INTERNAL_ERROR_KEY = "intrn-err";

        /// <summary>
        /// "Не удалось соедениться с Dramevio. Проверьте подключения к интернету и попробуйте позже"
        /// </summary>
        private const string NETWORK_ERROR_KEY = "ntwk-err";

        /// <summary>
        /// "Пожалуйста подключитесь к интернету"
        /// </summary>
        private const string NETWORK_NEED_CONNECTION_KEY = "need-cnnn";

        /// <summary>
        /// "Вышла новая версия Dramevio! Пожалуйста обновитесь чтобы наслаждаться свежими функциями!"
        /// </summary>
        private const string UPDATE_APP_KEY = "versionObsolete";

        /// <summary>
        /// "Одно из полей не заполнено.\nПожалуйста проверьте правильность заполнения полей."
        /// </summary>
        private const string EMPTY_FIELD_ERROR_KEY = "ErrorFieldEmpty";

        /// <summary>
        /// "Спасибо что Вы нам написали!"
        /// </summary>
        private const string FEEDBACK_RECEIVED_KEY = "MessageWasSent";

        /// <summary>
        /// "Неправильный email"
        /// </summary>
        private const string INVALID_EMAIL_KEY = "msg_invalid_email";

        /// <summary>
        /// "Не удалось сбросить пароль.\nПожалуйста проверьте правильность написания email."
        /// </summary>
        private const string RESET_PASS_FAIL_KEY = "resetPassFail";

        /// <summary>
        /// "Пароль успешно сброшен! Вы можете выполнить вход используя новый пароль"
        /// </summary>
        private const string RESET_PASS_SUCCESS_KEY = "resetPassSuccess";

        /// <summary>
        /// "Повторить"
        /// </summary>
        private const string RETRY_KEY = "retry";

        /// <summary>
        /// "Посмотрите последнее сообщ. от нас на почте. Письмо, о котором идет речь, позволит Вам связаться с нами через веб-сайт Dramevio по адресу Dramevio.com"
        /// </summary>
        private const string SERVER_ERROR_KEY = "srvr-error";

        /// <summary>
        /// "Говорить еще раз"
        /// </summary>
        private const string SPEAK_AGAIN_KEY = "spk-agn";

        /// <summary>
        /// "К сожалению, приложение не может распознать Вашу речь. Пожалуйста, еще раз, как мможно четче, произнесите ответ"		
        /// </summary>
        private const string UNABLE_TO_RECOGNIZE_KEY = "unbl-rec-msg";

        /// <summary>
        /// "Пользователя не существует, проверьте правильность написания email"
        /// </summary>
        private const string USER_NOT_EXIST_KEY = "user-not-exist";

        /// <summary>
        /// "После того, как тест будет пройден и отправлен, Вы получите пароль.Вы действительно хотите пройти тест?"
        /// </summary>
        private const string WANT_PASS_QUIZ_KEY = "passQuizz";

        /// <summary>
        /// "Вы действительно хотите отменить тест?"
        /// </summary>
        private const string WANT_CANCEL_QUIZ_KEY = "cancelQuizz";

        /// <summary>
        /// "Пароль не верен, проверьте правильность написания email, пароля и повторите попытку"
        /// </summary>
        private const string WRONG_PASS_KEY = "wrong-pass";

		/// <summary>
		/// Downloading
		/// </summary>
		private const string DOWNLOADING_KEY = "downloading";

		/// <summary>
		/// "Обновление"
		/// </summary>
		private const string UPDATE_DOWNLOADING_KEY = "update-downloading";

		/// <summary>
		/// "Пожалуйста обновите Dramevio чтобы получить доступ к свежим обновлениям, улучшениям и новым фичам!"
		/// </summary>
		private const string FORCE_UPDATE_KEY = "force-update-description";

		/// <summary>
		/// Use version Update
		/// </summary>
		private const string UPDATE_KEY = "update-description";

		/// <summary>
		/// Key read through VideoConfirm.
		/// </summary>
		private const string VIDEO_CONFIRM_KEY = "video-confirm";
        #endregion

        #endregion

        #region Methods

        #region simple messages


        /// <summary>
        /// Кнопка "Ок"
        /// </summary>
        public static string Ok { get { return LocalizationManager.GetString(OK_KEY); } }

        /// <summary>
        /// Кнопка "Отмена"
        /// </summary>
        public static string Cancel { get { return LocalizationManager.GetString(CANCEL_KEY); } }

        /// <summary>
        /// Кнопка "Да"
        /// </summary>
        public static string Yes { get { return LocalizationManager.GetString(YES_KEY); } }

        /// <summary>
        /// Кнопка "Нет"
        /// </summary>
        public static string No { get { return LocalizationManager.GetString(NO_KEY); } }

        #endregion

        #region Error message
        /// <summary>
        /// "Произошла ошибка. Попробуйте запустить игру позже."
        /// </summary>
        public static string InternalError { get { return LocalizationManager.GetString(INTERNAL_ERROR_KEY); } }

        /// <summary>
        /// "Не удалось соедениться с Dramevio. Проверьте подключения к интернету и попробуйте позже"
        /// </summary>
        public static string NetworkError { get { return LocalizationManager.GetString(NETWORK_ERROR_KEY); } }

        /// <summary>
        /// "Одно из полей не заполнено.\nПожалуйста проверьте правильность заполнения полей."
        /// </summary>
        public static string FieldIsEmptyError { get { return LocalizationManager.GetString(EMPTY_FIELD_ERROR_KEY); } }

        /// <summary>
        /// "Пожалуйста подключитесь к интернету"
        /// </summary>
        public static string NetworkNeedConnection { get { return LocalizationManager.GetString(NETWORK_NEED_CONNECTION_KEY); } }

        /// <summary>
        /// "Посмотрите последнее сообщ. от нас на почте. Письмо, о котором идет речь, позволит Вам связаться с нами через веб-сайт Dramevio по адресу Dramevio.com"
        /// </summary>
        public static string ServerError { get { return LocalizationManager.GetString(SERVER_ERROR_KEY); } }

        /// <summary>
        /// "Повторить"
        /// </summary>
        public static string Retry { get { return LocalizationManager.GetString(RETRY_KEY); } }

        /// <summary>
        /// "Вышла новая версия Dramevio! Пожалуйста обновитесь чтобы наслаждаться свежими функциями!"
        /// </summary>
        public static string UpdateApp { get { return LocalizationManager.GetString(UPDATE_APP_KEY); } }

        /// <summary>
        /// Each property looks its text up on every access, so it follows the current localization
        /// without any caching here.
        /// </summary>
        public static string Feedback { get { return LocalizationManager.GetString(FEEDBACK_KEY); } }

        /// <summary>
        /// "Спасибо что Вы нам написали!"
        /// </summary>
        public static string FeedbackReceived { get { return LocalizationManager.GetString(FEEDBACK_RECEIVED_KEY); } }

        /// <summary>
        /// Кнопка Приобрести
        /// </summary>
        public static string Purchase { get { return LocalizationManager.GetString(PURCHASE_KEY); } }

        /// <summary>
        /// Кнопка Приобретение S умплешно
        /// </summary>
        public static string PurchaseSuccess { get { return LocalizationManager.GetString(PURCHASE_SUCESS_KEY); } }

        /// <summary>
        /// Кнопка Приобретение Не успешно
        /// </summary>
        public static string PurchaseFail { get { return LocalizationManager.GetString(PURCHASE_FAIL_KEY); } }

        /// <summary>
        /// Покупка не возможна, так как у пользователя не нстройиленны магазины
        /// </summary>
        public static string PurchaseNotAvailable { get { return LocalizationManager.GetString(PURCHASE_NOTAVAILABLE_KEY); } }

        /// <summary>
        /// Кнопка Восстановить покупки
        /// </summary>
        public static string PurchaseRestore { get { return LocalizationManager.GetString(PURCHASE_RESTORE_KEY); } }

        /// <summary>
        /// Кнопка Скачать пакет
        /// </summary>
        public static string DownloadPackage { get { return LocalizationManager.GetString(DOWNLOAD_PACKAGE_KEY); } }

        /// <summary>
        /// "Вы не ввели email или пароль"
        /// </summary>
        public static string DoubleEmpty { get { return LocalizationManager.GetString(EMPTY_PASS_LOGIN_KEY); } }

        /// <summary>
        /// "Пользователь не ввел имя"
        /// </summary>
        public static string LoginEmpty { get { return LocalizationManager.GetString(EMPTY_LOGIN_KEY); } }

        /// <summary>
        /// "Нажмите ДОБАВИТЬ для подтверждения пароля"
        /// </summary>
        public static string PassEmpty { get { return LocalizationManager.GetString(EMPTY_PASS_KEY); } }

        /// <summary>
        /// Главное Меню
        /// </summary>
        public static string MainMenu { get { return LocalizationManager.GetString(MAIN_MENU_KEY); } }

        /// <summary>
        /// Галлерея видео
        /// </summary>
        public static string VideoGallery { get { return LocalizationManager.GetString(VIDEO_GALLERY_KEY); } }

        /// <summary>
        /// Настройки
        /// </summary>
        public static string Settings { get { return LocalizationManager.GetString(SETTINGS_KEY); } }

        /// <summary>
        /// Кнопка "Продолжить
        /// </summary>
        public static string Continue { get { return LocalizationManager.GetString(CONTINUE_KEY); } }

        /// <summary>
        /// "Говорить еще раз"
        /// </summary>
        public static string SpeakAgain { get { return LocalizationManager.GetString(SPEAK_AGAIN_KEY); } }

        /// <summary>
        ///  Вернуться в меню
        /// </summary>
        public static string ExitToMenu { get { return LocalizationManager.GetString(EXIT_TO_MENU_KEY); } }

        /// <summary>
        /// Выход из приложения
        /// </summary>
        public static string ExitFromApp { get { return LocalizationManager.GetString(EXIT_FROM_APP_KEY); } }

        /// <summary>
        /// "Пользователя не существует, проверьте правильность написания email"
        /// </summary>
        public static string UserNotExist { get { return LocalizationManager.GetString(USER_NOT_EXIST_KEY); } }

        /// <summary>
        /// "Пароль не верен, проверьте правильность написания email, пароля и повторите попытку"
        /// </summary>
        public static string WrongPass { get { return LocalizationManager.GetString(WRONG_PASS_KEY); } }


        /// <summary>
        /// "После того, как тест будет пройден и отправлен, Вы получите пароль.Вы действительно хотите пройти тест?"
        /// </summary>
        public static string WantPassQuizKey { get { return LocalizationManager.GetString(WANT_PASS_QUIZ_KEY); } }

        /// <summary>
        /// "Вы действительно хотите отменить тест?"
        /// </summary>
        public static string WantCancelQuiz { get { return LocalizationManager.GetString(WANT_CANCEL_QUIZ_KEY); } }

        /// <summary>
        /// "Неправильный email"
        /// </summary>
        public static string InvaliEmail { get { return LocalizationManager.GetString(INVALID_EMAIL_KEY); } }

        /// <summary>
        /// "Не удалось сбросить пароль.\nПожалуйста проверьте правильность написания email."
        /// </summary>
        public static string ResetPassFail { get { return LocalizationManager.GetString(RESET_PASS_FAIL_KEY); } }

        /// <summary>
        /// "Пароль успешно сброшен! Вы можете выполнить вход используя новый пароль"
        /// </summary>
        public static string ResetPassSuccess { get { return LocalizationManager.GetString(RESET_PASS_SUCCESS_KEY); } }

        /// <summary>
        /// Профиль
        /// </summary>
        public static string Profile { get { return LocalizationManager.GetString(PROFILE_KEY); } }

        /// <summary>
        /// Данный урок заблокирован
        /// </summary>
        public static string LessonLocked { get { return LocalizationManager.GetString(LESSON_LOCKED_KEY); } }

        /// <summary>
        /// Localized text for LESSON_NOT_OWNED_KEY.
        /// </summary>
        public static string LessonNotOwned { get { return LocalizationManager.GetString(LESSON_NOT_OWNED_KEY); } }

        /// <summary>
        /// Localized text for LESSON_NOT_ACHIEVED_KEY.
        /// </summary>
        public static string LessonNotAchieved { get { return LocalizationManager.GetString(LESSON_NOT_ACHIEVED_KEY); } }

        /// <summary>
        /// Кнопка "Завершить"
        /// </summary>
        public static string Complete { get { return LocalizationManager.GetString(COMPLETE_KEY); } }

        /// <summary>
        /// "К сожалению, приложение не может распознать Вашу речь. Пожалуйста, еще раз, как мможно четче, произнесите ответ"		
        /// </summary>
        public static string UnableRecognizeMsg { get { return LocalizationManager.GetString(UNABLE_TO_RECOGNIZE_KEY); } }

        /// <summary>
        /// "Отличный результат! Вы справились с этим заданием!" сообщение показываемое после удачного завершена квиза
        /// </summary>
        public static string DlgExcellent { get { return LocalizationManager.GetString(DLG_EXCELLENT_KEY); } }

        /// <summary>
        /// Localized text for DLG_GOOD_KEY.
        /// </summary>
        public static string DlgGood { get { return LocalizationManager.GetString(DLG_GOOD_KEY); } }

        /// <summary>
        /// Localized text for DLG_FAIR_KEY.
        /// </summary>
        public static string DlgFair { get { return LocalizationManager.GetString(DLG_FAIR_KEY); } }

        /// <summary>
        /// "Не отчаивайтесь! Старайтесь произносить еще более четкие!"
        /// </summary>
        public static string DlgPoor { get { return LocalizationManager.GetString(DLG_POOR_KEY); } }

		/// <summary>
		/// "Downloading"
		/// </summary>
		public static string Downloading { get { return LocalizationManager.GetString(DOWNLOADING_KEY); } }

		/// <summary>
		/// "Обновление"
		/// </summary>
		public static string UpdateDownloading { get { return LocalizationManager.GetString(UPDATE_DOWNLOADING_KEY); } }

		/// <summary>
		/// "Пожалуйста обновите Dramevio чтобы получить доступ к свежим обновлениям, улучшениям и новым фичам!"
		/// </summary>
		public static string ForceUpdateDescription { get { return LocalizationManager.GetString(FORCE_UPDATE_KEY); } }

		/// <summary>
		/// Localized text for UPDATE_KEY, separate from the forced-update text.
		/// </summary>
		public static string UpdateDescription { get { return LocalizationManager.GetString(UPDATE_KEY); } }

		/// <summary>
		/// Модифицируемый видео файл
		/// </summary>
		public static string VideoConfirm { get { return LocalizationManager.GetString(VIDEO_CONFIRM_KEY); } }
        #endregion

        #endregion
    }
}
