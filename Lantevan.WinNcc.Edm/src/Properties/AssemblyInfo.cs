using System.Runtime.CompilerServices;

// Конвертор ДОС БД создает объекты с идентификаторами из ДОС через внутренние члены фабрик и сети.
[assembly: InternalsVisibleTo("Lantevan.WinNcc.DosNccConverter")]

// Исполнители операций Workflow повторяют операции RPL/импорта с идентификаторами, назначенными другой сетью.
[assembly: InternalsVisibleTo("Lantevan.WinNcc.Workflow")]
