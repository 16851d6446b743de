-- The tables and columns that ApplicationDataContext maps to, for the SQLite file that stands in
-- for SQL Server. Types follow the EF model's store types.

CREATE TABLE "ApplicationLogEntry" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "EventId" int NOT NULL,
    "Exception" nvarchar(2000),
    "Level" int NOT NULL,
    "Message" nvarchar(255) NOT NULL,
    "SessionDetails" nvarchar(255),
    "Source" nvarchar(128) NOT NULL,
    "Timestamp" datetime NOT NULL,
    "CreatedByUserId" int NOT NULL,
    "DateCreatedUTC" datetime,
    "DateModifiedUTC" datetime,
    "ModifiedByUserId" int NOT NULL
);

CREATE TABLE "Assessment" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Instructions" nvarchar,
    "PlaybookInstructions" nvarchar,
    "IsEnabled" bit NOT NULL,
    "Name" nvarchar(100) NOT NULL UNIQUE
);

CREATE TABLE "QuestionCategory" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" nvarchar NOT NULL,
    "Order" int NOT NULL
);

CREATE TABLE "Question" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "AssessmentId" int NOT NULL REFERENCES "Assessment" ("Id") ON DELETE CASCADE,
    "CategoryId" int NOT NULL REFERENCES "QuestionCategory" ("Id") ON DELETE CASCADE,
    "Deleted" bit NOT NULL,
    "Order" int NOT NULL,
    "Text" nvarchar NOT NULL,
    "Weight" int NOT NULL
);

CREATE TABLE "Answer" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "QuestionId" int NOT NULL REFERENCES "Question" ("Id") ON DELETE CASCADE,
    "Text" nvarchar NOT NULL,
    "Type" int NOT NULL,
    "Weight" float NOT NULL,
    "Discriminator" nvarchar(128) NOT NULL
);

CREATE TABLE "User" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "AuthenticationProviderIdentifier" nvarchar(255),
    "AuthenticationProviderSecret" nvarchar(255),
    "AuthenticationProviderType" int NOT NULL,
    "EmailAddress" nvarchar(256) NOT NULL UNIQUE,
    "FirstLoginDateUTC" datetime NOT NULL,
    "FriendlyName" nvarchar(256) NOT NULL,
    "FullName" nvarchar(256) NOT NULL,
    "IsActive" bit NOT NULL,
    "LastLoginDateUTC" datetime NOT NULL,
    "Username" nvarchar(32) NOT NULL UNIQUE,
    "CreatedByUserId" int NOT NULL,
    "DateCreatedUTC" datetime,
    "DateModifiedUTC" datetime,
    "ModifiedByUserId" int NOT NULL
);

CREATE TABLE "Role" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "AuthenticationProviderIdentifier" nvarchar(255),
    "AuthenticationProviderSecret" nvarchar(255),
    "AuthenticationProviderType" int NOT NULL,
    "ComponentType" int NOT NULL,
    "Description" nvarchar(256),
    "IsAdmin" bit NOT NULL,
    "IsComponentRole" bit NOT NULL,
    "Name" nvarchar(64) NOT NULL UNIQUE,
    "CreatedByUserId" int NOT NULL,
    "DateCreatedUTC" datetime,
    "DateModifiedUTC" datetime,
    "ModifiedByUserId" int NOT NULL
);

CREATE TABLE "Permission" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Description" nvarchar(256),
    "Name" nvarchar(64) NOT NULL UNIQUE,
    "Privileges" int NOT NULL,
    "CreatedByUserId" int NOT NULL,
    "DateCreatedUTC" datetime,
    "DateModifiedUTC" datetime,
    "ModifiedByUserId" int NOT NULL
);

CREATE TABLE "PermissionRole" (
    "Permission_Id" int NOT NULL REFERENCES "Permission" ("Id") ON DELETE CASCADE,
    "Role_Id" int NOT NULL REFERENCES "Role" ("Id") ON DELETE CASCADE,
    PRIMARY KEY ("Permission_Id", "Role_Id")
);

CREATE TABLE "RoleUser" (
    "Role_Id" int NOT NULL REFERENCES "Role" ("Id") ON DELETE CASCADE,
    "User_Id" int NOT NULL REFERENCES "User" ("Id") ON DELETE CASCADE,
    PRIMARY KEY ("Role_Id", "User_Id")
);

CREATE TABLE "UserComponentRole" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "ComponentCode" nvarchar(8),
    "ComponentId" int NOT NULL,
    "ComponentType" int NOT NULL,
    "RoleId" int NOT NULL REFERENCES "Role" ("Id") ON DELETE CASCADE,
    "UserId" int NOT NULL REFERENCES "User" ("Id") ON DELETE CASCADE,
    "CreatedByUserId" int NOT NULL,
    "DateCreatedUTC" datetime,
    "DateModifiedUTC" datetime,
    "ModifiedByUserId" int NOT NULL
);

CREATE TABLE "Team" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Info" nvarchar,
    "Name" varchar(50) NOT NULL UNIQUE
);

CREATE TABLE "TeamUser" (
    "Team_Id" int NOT NULL REFERENCES "Team" ("Id") ON DELETE CASCADE,
    "User_Id" int NOT NULL REFERENCES "User" ("Id") ON DELETE CASCADE,
    PRIMARY KEY ("Team_Id", "User_Id")
);

CREATE TABLE "TeamAssessment" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "AssessmentId" int NOT NULL REFERENCES "Assessment" ("Id") ON DELETE CASCADE,
    "Completed" datetime,
    "OwnerId" int REFERENCES "User" ("Id"),
    "PlaybookId" int,
    "Score" float,
    "TeamId" int NOT NULL REFERENCES "Team" ("Id") ON DELETE CASCADE,
    "LastUpdated" datetime NOT NULL,
    "Started" datetime NOT NULL
);

CREATE TABLE "TeamAssessmentResponse" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Answered" datetime,
    "AnswerId" int REFERENCES "Answer" ("Id"),
    "Comment" nvarchar,
    "QuestionId" int NOT NULL REFERENCES "Question" ("Id"),
    "TeamAssessmentId" int NOT NULL REFERENCES "TeamAssessment" ("Id") ON DELETE CASCADE,
    "Answer_Id" int REFERENCES "Answer" ("Id"),
    "Question_Id" int REFERENCES "Question" ("Id"),
    UNIQUE ("TeamAssessmentId", "QuestionId")
);

-- One-to-zero-or-one with TeamAssessment: a playbook shares its team assessment's Id.
CREATE TABLE "Playbook" (
    "Id" int NOT NULL PRIMARY KEY REFERENCES "TeamAssessment" ("Id") ON DELETE CASCADE,
    "Created" datetime NOT NULL,
    "CreatorId" int NOT NULL REFERENCES "User" ("Id"),
    "IsArchived" bit NOT NULL,
    "LastUpdated" datetime NOT NULL,
    "OwnerId" int NOT NULL REFERENCES "User" ("Id") ON DELETE CASCADE
);

CREATE TABLE "Commitment" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "CategoryId" int NOT NULL REFERENCES "QuestionCategory" ("Id") ON DELETE CASCADE,
    "Created" datetime NOT NULL,
    "Description" nvarchar,
    "DueDate" datetime,
    "Name" nvarchar(200) NOT NULL,
    "PlaybookId" int NOT NULL REFERENCES "Playbook" ("Id") ON DELETE CASCADE,
    "QuestionId" int REFERENCES "Question" ("Id"),
    "Status" int NOT NULL
);

CREATE TABLE "LogEvent" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Application" nvarchar,
    "Callsite" nvarchar,
    "Date" datetime NOT NULL,
    "Exception" nvarchar(4000),
    "Https" bit NOT NULL,
    "Level" nvarchar NOT NULL,
    "Logger" nvarchar NOT NULL,
    "Message" nvarchar,
    "Port" nvarchar,
    "RemoteAddress" nvarchar,
    "ServerAddress" nvarchar,
    "ServerName" nvarchar,
    "Url" nvarchar,
    "Username" nvarchar
);
