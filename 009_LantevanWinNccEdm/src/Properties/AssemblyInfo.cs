using System.Runtime.CompilerServices;

// Конвертор ДОС БД создает объекты с идентификаторами из ДОС через внутренние члены фабрик и сети.
[assembly: InternalsVisibleTo("Lantevan.WinNcc.DosNccConverter")]
