CREATE TABLE [tablename] ([keyfield] INTEGER PRIMARY KEY, [imagefield] BLOB);
