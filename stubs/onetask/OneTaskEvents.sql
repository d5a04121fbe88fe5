-- An example event store of One Task (OneTaskEvents.db), the file that One Task's content provider
-- (content://biz.branelin.onetask.EventStoreProvider/OneTaskEvents.db) hands to the app: one table per entity,
-- {Entity}Events(Id, EventType, EntityId, EventData), the events in Id order with their data as JSON (017
-- EventStoreDatabase, 008 XTaskApp.Events). Two task lists and three tasks; "Pay rent" is due in two days at 14:00.
--   sqlite3 /tmp/OneTaskEvents.db < stubs/onetask/OneTaskEvents.sql
--   bash stubs/start.sh --onetask /tmp/OneTaskEvents.db
-- One Task appends a change as a new event, e.g. (then sync in the app):
--   sqlite3 /tmp/OneTaskEvents.db "INSERT INTO TaskItemEvents VALUES (4, 'UpsertTaskItemV1', 'rent', '{\"AccountId\":\"home\",\"Title\":\"Pay the rent\",\"EndDate\":\"' || date('now', '+3 days') || '\"}')"
CREATE TABLE [TaskAccountEvents] ([Id] INTEGER PRIMARY KEY NOT NULL UNIQUE, [EventType] TEXT NOT NULL, [EntityId] TEXT NOT NULL, [EventData] TEXT NOT NULL);
CREATE TABLE [TaskItemEvents] ([Id] INTEGER PRIMARY KEY NOT NULL UNIQUE, [EventType] TEXT NOT NULL, [EntityId] TEXT NOT NULL, [EventData] TEXT NOT NULL);
INSERT INTO TaskAccountEvents VALUES (1, 'UpsertAccountV1', 'home', '{"AccountName":"Home"}');
INSERT INTO TaskAccountEvents VALUES (2, 'UpsertAccountV1', 'work', '{"AccountName":"Work"}');
INSERT INTO TaskItemEvents VALUES (1, 'UpsertTaskItemV1', 'rent', '{"AccountId":"home","Title":"Pay rent","IsCompleted":false,"EndDate":"' || date('now', '+2 days') || '","EndTime":"14:00:00"}');
INSERT INTO TaskItemEvents VALUES (2, 'UpsertTaskItemV1', 'plants', '{"AccountId":"home","Title":"Water plants","IsCompleted":false}');
INSERT INTO TaskItemEvents VALUES (3, 'UpsertTaskItemV1', 'report', '{"AccountId":"work","Title":"Write report","IsCompleted":false}');
