-- The common database for MariaDB: tables, the service's user and the stored procedures.
-- Load with: mysql < TaltaVo.Services/sql/common.sql
CREATE DATABASE IF NOT EXISTS taltavo_common CHARACTER SET utf8mb4;

CREATE USER IF NOT EXISTS 'taltavo'@'localhost' IDENTIFIED BY 'taltavo';
CREATE USER IF NOT EXISTS 'taltavo'@'127.0.0.1' IDENTIFIED BY 'taltavo';
GRANT ALL PRIVILEGES ON taltavo_common.* TO 'taltavo'@'localhost';
GRANT ALL PRIVILEGES ON taltavo_common.* TO 'taltavo'@'127.0.0.1';

USE taltavo_common;

CREATE TABLE IF NOT EXISTS recorders (
    pkid VARCHAR(36) NOT NULL PRIMARY KEY,
    name VARCHAR(256) NOT NULL,
    enabled TINYINT(1) NOT NULL DEFAULT 1,
    webserver_hostname VARCHAR(256) NULL,
    webserver_port VARCHAR(8) NULL,
    webserver_uri VARCHAR(512) NULL
);

CREATE TABLE IF NOT EXISTS storages (
    pkid VARCHAR(36) NOT NULL PRIMARY KEY,
    recorderid VARCHAR(36) NOT NULL,
    name VARCHAR(256) NOT NULL,
    description VARCHAR(1024) NULL,
    path VARCHAR(1024) NULL,
    isdefault TINYINT(1) NOT NULL DEFAULT 0,
    retainminutes INT NOT NULL DEFAULT 0,
    maxsizemb INT NOT NULL DEFAULT 0,
    created DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    modified DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    INDEX ix_storages_recorder (recorderid)
);

CREATE TABLE IF NOT EXISTS archives (
    pkid VARCHAR(36) NOT NULL PRIMARY KEY,
    storageid VARCHAR(36) NOT NULL,
    recorderid VARCHAR(36) NOT NULL,
    name VARCHAR(256) NOT NULL,
    path VARCHAR(1024) NULL,
    retainminutes INT NOT NULL DEFAULT 0,
    INDEX ix_archives_recorder (recorderid)
);

CREATE TABLE IF NOT EXISTS hardware (
    pkid VARCHAR(36) NOT NULL PRIMARY KEY,
    recorderid VARCHAR(36) NOT NULL,
    name VARCHAR(256) NOT NULL,
    enabled TINYINT(1) NOT NULL DEFAULT 1,
    INDEX ix_hardware_recorder (recorderid)
);

CREATE TABLE IF NOT EXISTS devices (
    pkid VARCHAR(36) NOT NULL PRIMARY KEY,
    hardwareid VARCHAR(36) NOT NULL,
    storageid VARCHAR(36) NULL,
    name VARCHAR(256) NOT NULL,
    category VARCHAR(32) NOT NULL DEFAULT 'camera',
    enable TINYINT(1) NOT NULL DEFAULT 1,
    deactivated TINYINT(1) NOT NULL DEFAULT 0,
    inputtype VARCHAR(32) NOT NULL DEFAULT 'network',
    uri VARCHAR(1024) NULL,
    macaddress VARCHAR(32) NULL,
    username VARCHAR(256) NULL,
    drivername VARCHAR(256) NULL,
    detectedmodelname VARCHAR(256) NULL,
    productid VARCHAR(256) NULL,
    firmwareversion VARCHAR(256) NULL,
    serialnumber VARCHAR(256) NULL,
    devicesettings MEDIUMTEXT NULL,
    devicestreams MEDIUMTEXT NULL,
    settingStream MEDIUMTEXT NULL,
    modified DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    INDEX ix_devices_hardware (hardwareid)
);

CREATE TABLE IF NOT EXISTS tokens (
    token VARCHAR(128) NOT NULL PRIMARY KEY,
    username VARCHAR(256) NULL,
    expires_utc DATETIME NOT NULL
);

CREATE TABLE IF NOT EXISTS device_groups (
    id VARCHAR(36) NOT NULL PRIMARY KEY,
    parentid VARCHAR(36) NULL,
    name VARCHAR(256) NOT NULL,
    INDEX ix_device_groups_parent (parentid)
);

CREATE TABLE IF NOT EXISTS device_group_members (
    groupid VARCHAR(36) NOT NULL,
    deviceid VARCHAR(36) NOT NULL,
    PRIMARY KEY (groupid, deviceid)
);

CREATE TABLE IF NOT EXISTS overflows (
    id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    deviceid VARCHAR(36) NOT NULL,
    started DATETIME NOT NULL,
    ended DATETIME NOT NULL,
    INDEX ix_overflows_started (started)
);

DELIMITER //

CREATE OR REPLACE PROCEDURE CMS_ServerBrowserQuery(IN IncludeDevices BOOLEAN)
BEGIN
    SELECT r.pkid AS Id, r.name AS Name, r.enabled AS Enabled,
           COUNT(DISTINCT h.pkid) AS HardwareCount,
           COUNT(DISTINCT CASE WHEN h.enabled = 1 THEN h.pkid END) AS HardwareEnabledCount,
           COUNT(DISTINCT CASE WHEN h.enabled = 0 THEN h.pkid END) AS HardwareDisabledCount,
           COUNT(CASE WHEN d.category = 'camera' THEN 1 END) AS CameraCount,
           COUNT(CASE WHEN d.category = 'camera' AND d.enable = 1 THEN 1 END) AS CameraEnabledCount,
           COUNT(CASE WHEN d.category = 'camera' AND d.enable = 0 THEN 1 END) AS CameraDisabledCount,
           COUNT(d.pkid) AS DeviceCount,
           COUNT(CASE WHEN d.enable = 1 THEN 1 END) AS DeviceEnabledCount,
           COUNT(CASE WHEN d.enable = 0 THEN 1 END) AS DeviceDisabledCount
    FROM recorders r
    LEFT JOIN hardware h ON h.recorderid = r.pkid
    LEFT JOIN devices d ON d.hardwareid = h.pkid AND d.deactivated = 0
    GROUP BY r.pkid, r.name, r.enabled
    ORDER BY r.name;

    SELECT pkid, webserver_hostname, webserver_port, webserver_uri FROM recorders;
END //

CREATE OR REPLACE PROCEDURE CMS_DeviceBrowserQueryWithCount(IN License_DeviceCount INT, IN bAll BOOLEAN, IN Filter TEXT)
BEGIN
    SELECT d.pkid AS DeviceId, d.name AS Name,
           h.pkid AS HardwareId, h.name AS HardwareName, h.enabled AS HardwareEnabled,
           r.pkid AS ServerId, r.name AS ServerName,
           s.pkid AS StorageId, s.name AS StorageName,
           d.enable AS Enabled, d.inputtype AS InputType, d.uri AS Uri,
           d.devicesettings AS DeviceSettings, d.devicestreams AS DeviceStreams,
           d.username AS Username, d.detectedmodelname AS DetectedModelName, d.productid AS ProductId,
           d.firmwareversion AS FirmwareVersion, d.macaddress AS MacAddress, d.serialnumber AS SerialNumber,
           d.modified AS LastModifiedDate, d.drivername AS DriverName
    FROM devices d
    JOIN hardware h ON h.pkid = d.hardwareid
    JOIN recorders r ON r.pkid = h.recorderid
    LEFT JOIN storages s ON s.pkid = d.storageid
    WHERE d.deactivated = 0 AND (bAll OR JSON_CONTAINS(JSON_OBJECT('enabled', d.enable = 1, 'name', d.name,
        'hardwareName', h.name, 'serverName', r.name), Filter))
    ORDER BY r.name, h.name, d.name
    LIMIT License_DeviceCount;
END //

DELIMITER ;
